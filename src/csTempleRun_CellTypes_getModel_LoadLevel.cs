/*
 * Defines the live grid cell, a serializable saved form of it and a per-level record, then
 * rebuilds a level from saved data. LoadLevel clears the old cells and the player's ragdoll, then
 * calls CreateCells and CreatePlayer and resets the sky time. LoadLevelCell copies one saved
 * stCellLevel into an existing m_cells entry. Every model, decoration, coin, mine, enemy and bonus
 * is stored by name, resolved to a prefab through getModel, and spawned from the shared "Pool".
 * Each cell is linked to the entry before it in m_cells using that entry's direction, so the
 * previous cell's direction must already be set when a cell is loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class csTempleRun : MonoBehaviour
{
    /// <summary>
    /// Shared run speed read by other scripts. doThingsWhenCollision sets animation clip speed to
    /// twice this value, so 0.75 gives a clip speed of 1.5.
    /// </summary>
    public static float m_playerRunSpeed = 0.75f;

    public enum enCellType
    {
        Run,
        JumpGap,
        JumpObstacle,
        DuckObstacle,
        LedgeLeft,
        LedgeRight,
        EndLevel
    }

    public enum enCellTheme
    {
        Stone,
        Bridge
    }

    /// <summary>
    /// Heading of a cell. LoadLevelCell links a following cell only for the four single headings,
    /// so a cell marked NorthSouth or EastWest gets no forward neighbour from it.
    /// </summary>
    public enum enCellDir
    {
        North,
        East,
        West,
        South,
        NorthSouth,
        EastWest
    };

    /// <summary>
    /// Live cell kept in m_cells, holding spawned GameObjects and links to adjacent cells. A new
    /// cell starts with the Stone theme and no neighbours, and LoadLevelCell later overwrites its
    /// fields from a saved stCellLevel.
    /// </summary>
    public class stCell
    {
        public Vector3 CellPosition;
        public enCellDir CellDirection;
        public enCellType CellType;
        public enCellTheme CellTheme;
        public GameObject CellModel;
        public stCell NeighbourN;
        public stCell NeighbourS;
        public stCell NeighbourE;
        public stCell NeighbourW;

        public GameObject DecoN;
        public GameObject DecoS;
        public GameObject DecoE;
        public GameObject DecoW;
        public bool Visited;
        public List<GameObject> m_deco = new List<GameObject>();
        public List<GameObject> m_coins = new List<GameObject>();
        public List<GameObject> m_mines = new List<GameObject>();
        public List<GameObject> m_enemies = new List<GameObject>();
        public List<GameObject> m_bonus = new List<GameObject>();

        public stCell(Vector3 cellPosition, enCellDir cellDirection, enCellType cellType)
        {
            CellPosition = cellPosition;
            CellDirection = cellDirection;
            CellType = cellType;
            CellTheme = enCellTheme.Stone;
            NeighbourN = null;
            NeighbourS = null;
            NeighbourE = null;
            NeighbourW = null;
        }
    }

    /// <summary>
    /// Serializable form of a cell. Each spawned object is kept as a prefab name with its own
    /// position and rotation instead of as a GameObject reference.
    /// </summary>
    [Serializable]
    public class stCellLevel
    {
        public Vector3 CellPosition;
        public enCellDir CellDirection;
        public Quaternion CellRotation;
        public enCellType CellType;
        public enCellTheme CellTheme;
        public string CellModel;

        public stCell NeighbourN;
        public stCell NeighbourS;
        public stCell NeighbourE;
        public stCell NeighbourW;

        public string DecoN;
        public Vector3 DecoNPosition;
        public Quaternion DecoNRotation;

        public string DecoS;
        public Vector3 DecoSPosition;
        public Quaternion DecoSRotation;

        public string DecoE;
        public Vector3 DecoEPosition;
        public Quaternion DecoERotation;

        public string DecoW;
        public Vector3 DecoWPosition;
        public Quaternion DecoWRotation;

        public bool Visited;
        /// <summary>
        /// Each object group uses three parallel lists. Entry i of the name list pairs with entry i
        /// of the position and rotation lists, so all three must keep the same length and order.
        /// </summary>
        public List<string> m_deco = new List<string>();
        public List<Vector3> m_decoPosition = new List<Vector3>();
        public List<Quaternion> m_decoRotation = new List<Quaternion>();
        public List<string> m_coins = new List<string>();
        public List<Vector3> m_coinsPosition = new List<Vector3>();
        public List<Quaternion> m_coinsRotation = new List<Quaternion>();

        public List<string> m_mines = new List<string>();
        public List<Vector3> m_minesPosition = new List<Vector3>();
        public List<Quaternion> m_minesRotation = new List<Quaternion>();

        public List<string> m_enemies = new List<string>();
        public List<Vector3> m_enemiesPosition = new List<Vector3>();
        public List<Quaternion> m_enemiesRotation = new List<Quaternion>();

        public List<string> m_bonus = new List<string>();
        public List<Vector3> m_bonusPosition = new List<Vector3>();
        public List<Quaternion> m_bonusRotation = new List<Quaternion>();

        public stCellLevel(Vector3 cellPosition, enCellDir cellDirection, enCellType cellType)
        {
            CellPosition = cellPosition;
            CellDirection = cellDirection;
            CellType = cellType;
            CellTheme = enCellTheme.Stone;
            NeighbourN = null;
            NeighbourS = null;
            NeighbourE = null;
            NeighbourW = null;
        }
    }

    /// <summary>
    /// One level's saved data: its cells in load order, plus a day time and a starting run speed.
    /// </summary>
    [Serializable]
    public class LevelDefinitionLevel
    {
        public List<stCellLevel> m_cellsLevel = new List<stCellLevel>();
        public float dayTime = 0.7f;
        public float m_playerRunSpeedStart = 0.75f;
    }

    /// <summary>
    /// Maps a spawned object's name back to the prefab it came from. It returns null when nothing
    /// matches, and LoadLevelCell skips such entries.
    /// </summary>
    GameObject getModel(string objName)
    {
        // Cuts "(Clone)" and everything after it, so "Rock1(Clone)" and "Rock1(Clone) 2" both
        // become "Rock1". A name without that text is left unchanged.
        objName = Regex.Replace(objName, @"\(Clone\).*", string.Empty);
        // Checks run in a fixed order and the first prefab whose name equals the stripped name
        // wins, so two prefabs sharing a name always resolve to the earlier one. Prefabs compared
        // here without a null check must be assigned before this runs; the optional ones are
        // guarded.
        if (objName == m_ITile.name)
        {
            return m_ITile;
        }
        if (objName == m_ITileBroken.name)
        {
            return m_ITileBroken;
        }
        if (objName == m_ITileBrokenHalf.name)
        {
            return m_ITileBrokenHalf;
        }
        if ((m_ITileBrokenHalf_Left != null) && (objName == m_ITileBrokenHalf_Left.name))
        {
            return m_ITileBrokenHalf_Left;
        }
        if (objName == m_ITile_ObstacleJump.name)
        {
            return m_ITile_ObstacleJump;
        }
        if (objName == m_ITile_ObstacleDuck.name)
        {
            return m_ITile_ObstacleDuck;
        }
        if (objName == m_LTile.name)
        {
            return m_LTile;
        }
        if ((m_LTile_Replace_Right != null) && (objName == m_LTile_Replace_Right.name))
        {
            return m_LTile_Replace_Right;
        }
        if (objName == m_Bridge_ITile.name)
        {
            return m_Bridge_ITile;
        }
        if (objName == m_Bridge_ITileBroken.name)
        {
            return m_Bridge_ITileBroken;
        }
        if (objName == m_Bridge_ITileBrokenHalf.name)
        {
            return m_Bridge_ITileBrokenHalf;
        }
        if ((m_Bridge_ITileBrokenHalf_Left != null) && (objName == m_Bridge_ITileBrokenHalf_Left.name))
        {
            return m_Bridge_ITileBrokenHalf_Left;
        }
        if (objName == m_Bridge_ITile_ObstacleJump.name)
        {
            return m_Bridge_ITile_ObstacleJump;
        }
        if (objName == m_Bridge_ITile_ObstacleDuck.name)
        {
            return m_Bridge_ITile_ObstacleDuck;
        }
        if (objName == m_Bridge_LTile.name)
        {
            return m_Bridge_LTile;
        }
        if ((m_Bridge_LTile_Replace_Right != null) && (objName == m_Bridge_LTile_Replace_Right.name))
        {
            return m_Bridge_LTile_Replace_Right;
        }
        if (objName == m_Bridge2Stone_ITile.name)
        {
            return m_Bridge2Stone_ITile;
        }
        if (m_Rock1 != null && objName == m_Rock1.name)
        {
            return m_Rock1;
        }
        if (m_Rock2 != null && objName == m_Rock2.name)
        {
            return m_Rock2;
        }
        if (m_Rock3 != null && objName == m_Rock3.name)
        {
            return m_Rock3;
        }
        if (m_Rock4 != null && objName == m_Rock4.name)
        {
            return m_Rock4;
        }
        if (m_Column != null && objName == m_Column.name)
        {
            return m_Column;
        }
        if (m_Tree != null && objName == m_Tree.name)
        {
            return m_Tree;
        }
        if (m_Ruin1 != null && objName == m_Ruin1.name)
        {
            return m_Ruin1;
        }
        if (m_Ruin2 != null && objName == m_Ruin2.name)
        {
            return m_Ruin2;
        }
        if (m_Arch != null && objName == m_Arch.name)
        {
            return m_Arch;
        }
        if (objName == m_GoldCoin.name)
        {
            return m_GoldCoin;
        }
        if (m_GoldCoin1 != null && objName == m_GoldCoin1.name)
        {
            return m_GoldCoin1;
        }
        if (m_GoldCoin2 != null && objName == m_GoldCoin2.name)
        {
            return m_GoldCoin2;
        }
        if (m_GoldCoin3 != null && objName == m_GoldCoin3.name)
        {
            return m_GoldCoin3;
        }
        if (m_LandMineSign != null && objName == m_LandMineSign.name)
        {
            return m_LandMineSign;
        }
        if (m_LandMine != null && objName == m_LandMine.name)
        {
            return m_LandMine;
        }
        if (BonusMoreSpeed != null && objName == BonusMoreSpeed.name)
        {
            return BonusMoreSpeed;
        }
        if (BonusSlowSpeedDown != null && objName == BonusSlowSpeedDown.name)
        {
            return BonusSlowSpeedDown;
        }
        if (BonusUndestructable != null && objName == BonusUndestructable.name)
        {
            return BonusUndestructable;
        }
        // Enemy prefabs are searched last, in array order.
        foreach (GameObject enemy in Enemies)
        {
            if (objName == enemy.name)
            {
                return enemy;
            }
        }
        return null;
    }
    /// <summary>
    /// Old cells are cleared by DestroyAllCells before CreateCells builds the new ones, and the
    /// player is created only after the cells exist.
    /// </summary>
    void LoadLevel()
    {
        DestroyAllCells();
        // A destroyed Unity object tests false, so this block runs only for a live ragdoll.
        if (m_playerRagDoll)
        {
            Rigidbody[] rigidBodies = m_playerRagDoll.transform.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rigidBodies)
            {
                // ragdoll pieces will move on that frame before stopping due to the solver iteration count
                // work around with code that removes all velocity by setting the attached rigidbody to non-kinematic and killing all velocity
                rb.constraints = RigidbodyConstraints.FreezeAll;
                rb.useGravity = false;
                rb.isKinematic = false;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.Sleep();
                rb.isKinematic = true;
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.constraints = RigidbodyConstraints.None;
            }
            // Velocities were zeroed above, so the ragdoll goes back to the pool at rest. The pool
            // keeps it for the next death, so it is let go here and not destroyed below.
            PoolManager.Pools["Pool"].Despawn(m_playerRagDoll.transform);
            // Cleared so the field no longer refers to the object just returned to the pool.
            m_playerRagDoll = null;
        }
        if (m_playerRagDoll != null)
        {
            Destroy(m_playerRagDoll);
        }
        CreateCells();
        // m_resetTimer holds 15 while the sky time is reset and the player is created, and goes
        // back to 0 once CreatePlayer returns.
        m_resetTimer = 15.0f;
        // The sky time is reset only when a weather sphere exists and the mobile sky system is in
        // use.
        if (weatherSphere && mobileSkySystemUsed)
        {
            MobileSkySystem mss = weatherSphere.GetComponent<MobileSkySystem>();
            mss.setTime();
        }
        // Both menu flags are cleared before CreatePlayer runs.
        startMenu = false;
        tryagainButtonPressed = false;
        CreatePlayer();
        m_resetTimer = 0.0f;
    }
    /// <summary>
    /// Fills m_cells[cellid] from saved cell number myLoadLevelCellCount of level myLevel. myLevel
    /// counts from 1, so level 1 reads LevelDefinitionLevels[0]. The cell must already exist in
    /// m_cells; it is updated in place, and spawned objects are appended to its lists.
    /// </summary>
    void LoadLevelCell(int cellid, int myLevel, int myLoadLevelCellCount)
    {
        // Past the end of the saved list the call does nothing. For example, a level with 40 saved
        // cells ignores index 40 and above and leaves the target cell unchanged.
        if (myLoadLevelCellCount >= LevelDefinitionLevels[myLevel - 1].m_cellsLevel.Count)
        {
            return;
        }
        stCellLevel myStCellLevel = LevelDefinitionLevels[myLevel - 1].m_cellsLevel[myLoadLevelCellCount];
        stCell addCell = m_cells[cellid];
        addCell.CellDirection = myStCellLevel.CellDirection;
        // A null name skips spawning, and so does a name getModel cannot resolve. In both cases
        // CellModel keeps whatever it held before.
        if (myStCellLevel.CellModel != null)
        {
            GameObject go = getModel(myStCellLevel.CellModel);
            if (go != null)
            {
                // Taken from the shared pool at the saved position and rotation rather than
                // created with Instantiate.
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.CellPosition, myStCellLevel.CellRotation);
                addCell.CellModel = clone.gameObject;
            }
        }
        addCell.CellPosition = myStCellLevel.CellPosition;
        addCell.CellTheme = myStCellLevel.CellTheme;
        addCell.CellType = myStCellLevel.CellType;
        // Each side decoration is optional and is spawned at its own saved position and rotation.
        if (myStCellLevel.DecoE != null)
        {
            GameObject go = getModel(myStCellLevel.DecoE);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.DecoEPosition, myStCellLevel.DecoERotation);
                addCell.DecoE = clone.gameObject;
            }
        }
        if (myStCellLevel.DecoN != null)
        {
            GameObject go = getModel(myStCellLevel.DecoN);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.DecoNPosition, myStCellLevel.DecoNRotation);
                addCell.DecoN = clone.gameObject;
            }
        }
        if (myStCellLevel.DecoS != null)
        {
            GameObject go = getModel(myStCellLevel.DecoS);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.DecoSPosition, myStCellLevel.DecoSRotation);
                addCell.DecoS = clone.gameObject;
            }
        }
        if (myStCellLevel.DecoW != null)
        {
            GameObject go = getModel(myStCellLevel.DecoW);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.DecoWPosition, myStCellLevel.DecoWRotation);
                addCell.DecoW = clone.gameObject;
            }
        }
        addCell.Visited = myStCellLevel.Visited;
        // i walks the parallel position and rotation lists and advances even when a name does not
        // resolve, which keeps later entries aligned. For names [GoldCoin, Unknown, GoldCoin1],
        // the second is skipped and the third still uses position and rotation 2.
        int i = 0;
        foreach (string s in myStCellLevel.m_deco)
        {
            GameObject go = getModel(s);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.m_decoPosition[i], myStCellLevel.m_decoRotation[i]);
                addCell.m_deco.Add(clone.gameObject);
            }
            i++;
        }
        i = 0;
        foreach (string s in myStCellLevel.m_coins)
        {
            GameObject go = getModel(s);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.m_coinsPosition[i], myStCellLevel.m_coinsRotation[i]);
                addCell.m_coins.Add(clone.gameObject);
            }
            i++;
        }

        i = 0;
        foreach (string s in myStCellLevel.m_mines)
        {
            GameObject go = getModel(s);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.m_minesPosition[i], myStCellLevel.m_minesRotation[i]);
                addCell.m_mines.Add(clone.gameObject);
            }
            i++;
        }

        i = 0;
        foreach (string s in myStCellLevel.m_enemies)
        {
            GameObject go = getModel(s);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.m_enemiesPosition[i], myStCellLevel.m_enemiesRotation[i]);
                addCell.m_enemies.Add(clone.gameObject);
            }
            i++;
        }

        i = 0;
        foreach (string s in myStCellLevel.m_bonus)
        {
            GameObject go = getModel(s);
            if (go != null)
            {
                Transform clone = PoolManager.Pools["Pool"].Spawn(go.transform, myStCellLevel.m_bonusPosition[i], myStCellLevel.m_bonusRotation[i]);
                addCell.m_bonus.Add(clone.gameObject);
            }
            i++;
        }

        // The first cell has no predecessor. Otherwise the previous cell's heading decides the
        // shared side: if it points North, this cell becomes its north neighbour and the previous
        // cell becomes this one's south neighbour. South, East and West pair with their opposites
        // the same way.
        if (cellid > 0)
        {
            if (m_cells[cellid - 1].CellDirection == enCellDir.North)
            {
                m_cells[cellid - 1].NeighbourN = addCell;
                addCell.NeighbourS = m_cells[cellid - 1];
            }
            if (m_cells[cellid - 1].CellDirection == enCellDir.South)
            {
                m_cells[cellid - 1].NeighbourS = addCell;
                addCell.NeighbourN = m_cells[cellid - 1];
            }
            if (m_cells[cellid - 1].CellDirection == enCellDir.East)
            {
                m_cells[cellid - 1].NeighbourE = addCell;
                addCell.NeighbourW = m_cells[cellid - 1];
            }
            if (m_cells[cellid - 1].CellDirection == enCellDir.West)
            {
                m_cells[cellid - 1].NeighbourW = addCell;
                addCell.NeighbourE = m_cells[cellid - 1];
            }
        }
    }
}
