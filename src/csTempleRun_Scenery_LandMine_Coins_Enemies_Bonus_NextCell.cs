/*
 * Builds the run's track and dresses it with objects. CreateNextCell lays cells end to end from a
 * previous cell, links each new cell to its predecessor through the neighbour fields and appends
 * it to m_cells, recursing until its count argument reaches m_maxCells. The other methods each
 * take one cell and spawn objects from the pool named "Pool" onto it, storing them in that cell's
 * lists (m_deco, m_mines, m_coins, m_enemies, m_bonus). They read the cell's type, theme,
 * direction, position and neighbour links, so a cell must be placed and linked before it is
 * decorated. Whether anything spawns is mostly decided by Random rolls against the quantity
 * fields.
 */
using UnityEngine;

public partial class csTempleRun : MonoBehaviour
{
	/// <summary>
	/// Spawns decoration for one cell: at most one arch over the track, then up to one random rock,
	/// column, tree or ruin beside each open side (a side with no linked neighbour). The sides use
	/// world axes, so the west block always offsets along -x whatever direction the cell runs.
	/// </summary>
	void CreateScenery(csTempleRun.stCell cell)
	{
		// The newest cell is skipped because its forward neighbour is only set when CreateNextCell
		// links a successor, so decorating it now would treat its exit side as open. If m_cells is
		// empty, IndexOf gives -1, which equals Count - 1, so that call returns too.
		if (m_cells.IndexOf(cell)==(m_cells.Count -1))
			return;
		if (SceneryObjects == false)
			return;
			
		// An arch is considered when the roll exceeds archQuantity, so the chance is 1 -
		// archQuantity; e.g. archQuantity 0.3 lets the arch step run about 70% of the time.
		if(Random.Range(0.0F,1.0F)>archQuantity)
		{	
			// Now based on where this object is facing select an appropriately rotated arch model
			Quaternion archDir = Quaternion.identity;
			if (cell.CellDirection == csTempleRun.enCellDir.North || cell.CellDirection == csTempleRun.enCellDir.South)
				archDir = Quaternion.Euler(0f, 0f, 0f);
			if (cell.CellDirection == csTempleRun.enCellDir.East || cell.CellDirection == csTempleRun.enCellDir.West)
				archDir = Quaternion.Euler(0f, 90f, 0f);

				// Find out if this object is griding on a wall or not by looking for neighbors
				bool	bHasWallNeighbourh = true;
				// The flag starts true and only the false assignments can change it; e.g. a North
				// cell with a West or East neighbour gets no arch, while South has no case and
				// always keeps the flag true.
				switch (cell.CellDirection)
				{
				case csTempleRun.enCellDir.North:
					if (cell.NeighbourS != null) bHasWallNeighbourh = true;
					if (cell.NeighbourW != null) bHasWallNeighbourh = false;
					if (cell.NeighbourE != null) bHasWallNeighbourh = false;
					break;
				case csTempleRun.enCellDir.East:
					if (cell.NeighbourW != null) bHasWallNeighbourh = true;
					if (cell.NeighbourS != null) bHasWallNeighbourh = false;
					break;
				case csTempleRun.enCellDir.West:
					if (cell.NeighbourE != null) bHasWallNeighbourh = true;
					if (cell.NeighbourS != null) bHasWallNeighbourh = false;
					if (cell.NeighbourN != null) bHasWallNeighbourh = false;
					break;
				}
	
				// Drop the arch down if we are on a bridge
			Vector3 pos = cell.CellPosition;
			// Bridge cells are laid at m_tileBaseHeightBridge by CreateNextCell, so the arch is
			// moved to the stone cells' height instead of the bridge's own y.
			if (cell.CellTheme == enCellTheme.Bridge)
				pos.y = m_tileBaseHeightRuin;
			
				// Place the arch if one was chosen
				if (bHasWallNeighbourh && m_Arch)
				{
				// Unlike the side scenery below, the arch is not reparented to this transform; it
				// is still tracked in m_deco.
				Transform decoTransform = PoolManager.Pools["Pool"].Spawn(m_Arch.transform, pos, archDir);
				GameObject	decoObject = decoTransform.gameObject;
				cell.m_deco.Add(decoObject);
			}
		}
		
		// Left side?
		if (cell.NeighbourW == null && Random.Range(0.0F,1.0F) > 0.25F && NoLeftScenery==false)
		{
			// Open west side, 75% chance, and only with NoLeftScenery off. The int Random.Range
			// excludes its upper bound, so indices 0-7 cover the eight cases; cases 4 and 5 give a
			// column or tree 80% of the time, otherwise a rock. An unassigned model field leaves
			// decoObject null and nothing spawns.
			int		modelIndex = Random.Range(0, 8);
			GameObject	decoObject = null;
			switch (modelIndex)
			{
			case 0: decoObject = m_Rock1; break;
			case 1: decoObject = m_Rock2; break;
			case 2: decoObject = m_Rock3; break;
			case 3: decoObject = m_Rock4; break;
			case 4: decoObject = (Random.Range(0F,1F) > 0.20F) ? m_Column : m_Rock1; break;
			case 5: decoObject = (Random.Range(0F,1F) > 0.20F) ? m_Tree : m_Rock2; break;
			case 6: decoObject = m_Ruin1; break;
			case 7: decoObject = m_Ruin2; break;
			}
			
			if (decoObject)
			{
				// Offset along -x by m_cellSpacing times a random factor between the min and max
				// distance; e.g. spacing 10 with factors 1.5 to 2.5 puts the object 15 to 25 units
				// west. The height is then forced to heightSceneryObjects whatever the cell's y.
				Vector3		pos = cell.CellPosition + Vector3.left * m_cellSpacing * Random.Range (minDistanceSceneryObjects, maxDistanceSceneryObjects);
				pos.y = heightSceneryObjects;
				// Random.Range(0,3) yields 0, 1 or 2, so the yaw is 0, 90 or 180 degrees, never
				// 270. Parenting puts the scenery under this generator's transform.
				Transform decoTransform = PoolManager.Pools["Pool"].Spawn(decoObject.transform, pos, Quaternion.Euler(0f, Random.Range(0,3)*90, 0f));
				GameObject	decoObj = decoTransform.gameObject;
				decoObj.transform.parent = this.transform;
				cell.m_deco.Add(decoObj);
			}
		}
		
		// Right side?
		if (cell.NeighbourE == null && Random.Range(0.0F,1.0F) > 0.25F)
		{
			// East side mirrors the west block but is not gated by NoLeftScenery.
			int		modelIndex = Random.Range(0, 8);
			GameObject	decoObject = null;
			switch (modelIndex)
			{
			case 0: decoObject = m_Rock1; break;
			case 1: decoObject = m_Rock2; break;
			case 2: decoObject = m_Rock3; break;
			case 3: decoObject = m_Rock4; break;
			case 4: decoObject = (Random.Range(0F,1F) > 0.20F) ? m_Column : m_Rock1; break;
			case 5: decoObject = (Random.Range(0F,1F) > 0.20F) ? m_Tree : m_Rock2; break;
			case 6: decoObject = m_Ruin1; break;
			case 7: decoObject = m_Ruin2; break;
			}
			
			if (decoObject)
			{
				Vector3		pos = cell.CellPosition + Vector3.right * m_cellSpacing * Random.Range (minDistanceSceneryObjects, maxDistanceSceneryObjects);
				pos.y = heightSceneryObjects;
				Transform decoTransform = PoolManager.Pools["Pool"].Spawn(decoObject.transform, pos, Quaternion.Euler(0f, Random.Range(0,3)*90, 0f));
				GameObject	decoObj = decoTransform.gameObject;
				decoObj.transform.parent = this.transform;
				cell.m_deco.Add(decoObj);
			}
		}
	
		// UP Side
		if (cell.NeighbourN == null && Random.Range(0.0F,1.0F) > 0.25F)
		{
			// North side works like the east, but columns and trees only win their roll 25% of the
			// time (above 0.75), so rocks dominate cases 4 and 5 in front and behind.
			int		modelIndex = Random.Range(0, 8);
			GameObject	decoObject = null;
			switch (modelIndex)
			{
			case 0: decoObject = m_Rock1; break;
			case 1: decoObject = m_Rock2; break;
			case 2: decoObject = m_Rock3; break;
			case 3: decoObject = m_Rock4; break;
			case 4: decoObject = (Random.Range(0F,1F) > 0.75F) ? m_Column : m_Rock1; break;
			case 5: decoObject = (Random.Range(0F,1F) > 0.75F) ? m_Tree : m_Rock2; break;
			case 6: decoObject = m_Ruin1; break;
			case 7: decoObject = m_Ruin2; break;
			}
			
			if (decoObject)
			{
				// Pushed along +z by the same random multiple of the cell spacing.
				Vector3		pos = cell.CellPosition + Vector3.forward * m_cellSpacing * Random.Range (minDistanceSceneryObjects, maxDistanceSceneryObjects);
				pos.y = heightSceneryObjects;
				Transform decoTransform = PoolManager.Pools["Pool"].Spawn(decoObject.transform, pos, Quaternion.Euler(0f, Random.Range(0,3)*90, 0f));
				GameObject	decoObj = decoTransform.gameObject;
				decoObj.transform.parent = this.transform;
				cell.m_deco.Add(decoObj);
			}
		}
	
		// Down side?
		if (cell.NeighbourS == null && Random.Range(0.0F,1.0F) > 0.25F && NoLeftScenery==false)
		{
			// South side is gated by NoLeftScenery like the west side and uses the 25% column and
			// tree odds of the north side.
			int		modelIndex = Random.Range(0, 8);
			GameObject	decoObject = null;
			switch (modelIndex)
			{
			case 0: decoObject = m_Rock1; break;
			case 1: decoObject = m_Rock2; break;
			case 2: decoObject = m_Rock3; break;
			case 3: decoObject = m_Rock4; break;
			case 4: decoObject = (Random.Range(0F,1F) > 0.75F) ? m_Column : m_Rock1; break;
			case 5: decoObject = (Random.Range(0F,1F) > 0.75F) ? m_Tree : m_Rock2; break;
			case 6: decoObject = m_Ruin1; break;
			case 7: decoObject = m_Ruin2; break;
			}
			
			if (decoObject)
			{
				Vector3		pos = cell.CellPosition + Vector3.back * m_cellSpacing * Random.Range(minDistanceSceneryObjects, maxDistanceSceneryObjects);
				pos.y = heightSceneryObjects;
				Transform decoTransform = PoolManager.Pools["Pool"].Spawn(decoObject.transform, pos, Quaternion.Euler(0f, Random.Range(0,3)*90, 0f));
				GameObject	decoObj = decoTransform.gameObject;
				decoObj.transform.parent = this.transform;
				cell.m_deco.Add(decoObj);
			}
		}
	}
	
	/// <summary>
	/// May place a land mine and a warning sign on a straight Run cell. Only Stone cells get the
	/// mine, tracked in m_mines; the sign goes to m_deco and reuses the mine's rotation.
	/// </summary>
	void CreateLandMine(csTempleRun.stCell cell)
	{
		// The chance is bombQuantity itself (roll below it), e.g. 0.2 passes about one cell in
		// five; 0 never places anything.
		if (Random.Range(0.0F,1.0F) < bombQuantity)
		{
			// The first three cells (indices 0-2) never get a mine, nor does a cell missing from
			// m_cells (index -1), a non-Run cell or one isCornerCell reports as a corner.
			if (m_cells.IndexOf(cell)>2 && cell.CellType == csTempleRun.enCellType.Run && !isCornerCell(cell))
			{
				// Now select an appropriate bomb rotation if we are facing N / S / E/ or West
				Quaternion bombDir = Quaternion.identity;
				// South has no case and keeps the identity rotation, the same as North.
				if (cell.CellDirection == csTempleRun.enCellDir.North)
					bombDir = Quaternion.Euler(0f, 0f, 0f);
				if (cell.CellDirection == csTempleRun.enCellDir.East)
					bombDir = Quaternion.Euler(0f, 90f, 0f);
				if (cell.CellDirection == csTempleRun.enCellDir.West)
					bombDir = Quaternion.Euler(0f, 270f, 0f);
				// Only create land mines on normal cells
				// Only Stone cells get an actual mine, but the sign below is still considered for
				// other themes.
				if (cell.CellTheme == enCellTheme.Stone)
				{
					Transform mineTransform;
					// With bombFlexiblePosition the mine is moved by up to ±BombPositionRange:
					// along x for North cells, along z for every other direction. The extra 0.1
					// lifts it just above bombHeight.
					if (bombFlexiblePosition)
					{
						if (cell.CellDirection == csTempleRun.enCellDir.North)
							mineTransform = PoolManager.Pools["Pool"].Spawn(m_LandMine.transform, cell.CellPosition + Vector3.up * bombHeight + new Vector3 (Random.Range(-BombPositionRange, BombPositionRange), 0.1f,0f), bombDir);
						else
							mineTransform = PoolManager.Pools["Pool"].Spawn(m_LandMine.transform, cell.CellPosition + Vector3.up * bombHeight + new Vector3 (0f, 0.1f,Random.Range(-BombPositionRange, BombPositionRange)), bombDir);
					}
					else
						mineTransform = PoolManager.Pools["Pool"].Spawn(m_LandMine.transform, cell.CellPosition + Vector3.up * bombHeight + new Vector3 (0f, 0.1f,0f), bombDir);
					
					GameObject mineObject = mineTransform.gameObject;
					// An empty bombMaterial array leaves the prefab's materials as they are.
					// Otherwise every renderer, inactive children included, independently gets a
					// random entry, so one mine can mix materials.
					if (bombMaterial.Length!=0)
					{
						Renderer[] r = mineObject.GetComponentsInChildren<Renderer>(true);
						foreach (Renderer re in r)
						{
							re.material = bombMaterial[(Random.Range(0, (bombMaterial.Length)))];
						}
					}
					// Add to the spawned objects to this cell's mine collection
					cell.m_mines.Add(mineObject);
				}
				
				// Create a warning sign on the cell and point it in the direction we should be facing
				if (m_LandMineSign != null)
				{
					// Stone signs are raised by 1. Other themes are lowered by 5, and the y > 0
					// check then drops those signs unless the cell stands higher than 5.
					Vector3 vSignPos = cell.CellPosition + Vector3.up * (cell.CellTheme == enCellTheme.Stone ? 1f : -5f);
					
					// The sign is set 0.6 of a spacing back against the cell's direction and 0.085
					// of a spacing to one side; e.g. a North cell with spacing 10 gives x - 0.85
					// and z - 6. A South cell gets no offset.
					if (cell.CellDirection == csTempleRun.enCellDir.North)
					{
						vSignPos.x -= (m_cellSpacing * 0.085f);
						vSignPos.z -= (m_cellSpacing * 0.6f);
					}
					if (cell.CellDirection == csTempleRun.enCellDir.East)
					{
						vSignPos.z += (m_cellSpacing * 0.085f);
						vSignPos.x -= (m_cellSpacing * 0.6f);
						// East and West reassign the rotations the mine already got, so the sign
						// faces the same way as the mine.
						bombDir = Quaternion.Euler(0f, 90f, 0f);
					}
					if (cell.CellDirection == csTempleRun.enCellDir.West)
					{
						vSignPos.z += (m_cellSpacing * 0.085f);
						vSignPos.x += (m_cellSpacing * 0.6f);
						bombDir = Quaternion.Euler(0f, 270f, 0f);
					}
					// E.g. a Stone cell at y 0 puts the sign at 1 and spawns it, while a non-Stone
					// cell at y 3 gives -2 and none.
					if (vSignPos.y>0)
					{
						Transform mineSignTransform = PoolManager.Pools["Pool"].Spawn(m_LandMineSign.transform, vSignPos, bombDir);
						GameObject mineSignObject = mineSignTransform.gameObject;
						cell.m_deco.Add(mineSignObject);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Three times in four, lays a line of coins from the cell centre forward, shifted into one
	/// lane, raised into an arc over jump cells, and adds each to m_coins.
	/// </summary>
	void CreateCoins(csTempleRun.stCell cell)
	{
		if (Random.Range(0.0F, 1.0F) > 0.25F)
		{
			// Left or right bias on this set of coins? (or middle)
			float bias = Random.Range(-1, 2);
			
			// Random.Range(-1, 2) is the int overload, so bias is -1, 0 or 1. Ledge cells force
			// the lane only for North and East, with the East signs swapped; South and West ledges
			// keep the random lane.
			if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.North)
				bias = -1f;
			
			if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.North)
				bias = 1f;
			
			if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.East)
				bias = 1f;
			
			if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.East)
				bias = -1f;
			
			
			Vector3 coinLeftRight = Vector3.zero;
			
			// The lane offset is 0.3 units across the direction of travel: x for North and South,
			// z for East and West; e.g. bias -1 on a North cell gives x - 0.3.
			if ((cell.CellDirection == enCellDir.North) || (cell.CellDirection == enCellDir.South))
				coinLeftRight.x = bias * 0.3f;
			if ((cell.CellDirection == enCellDir.East) || (cell.CellDirection == enCellDir.West))
				coinLeftRight.z = bias * 0.3f;
			
			for (float v = 0.5f; v < 1.0f; v += 0.1f)
			{
				Vector3 coinPos = cell.CellPosition;
				coinPos.y = m_coinHeight;
				
				// fZOffset equals (v - 0.5) times the spacing, e.g. spacing 10 gives 0, 1, 2, 3
				// and 4 units for v 0.5 to 0.9, applied along travel with the sign flipped for
				// South and West.
				float fZOffset = v * m_cellSpacing - (m_cellSpacing / 2);
				switch (cell.CellDirection)
				{
				case enCellDir.North: coinPos.z += fZOffset; break;
				case enCellDir.South: coinPos.z -= fZOffset; break;
				case enCellDir.East: coinPos.x += fZOffset; break;
				case enCellDir.West: coinPos.x -= fZOffset; break;
				}
				
				coinPos.y += 0.1f;//Goldcoin offset
				// Coins on jump objects?
				if (cell.CellType == enCellType.JumpGap || cell.CellType == enCellType.JumpObstacle)
				{
					// Jump cells lift the coin by 5/9 of jumpHeight plus a sine ripple of at most
					// 0.1; e.g. jumpHeight 9 adds 5. The result is clamped to at least
					// m_playerBaseHeight.
					coinPos.y += (((jumpHeight / 9.0f)) * 5.0f) + (Mathf.Sin(v * 10.0f) * 0.1f);
					if (coinPos.y < m_playerBaseHeight)
						coinPos.y = m_playerBaseHeight;
					
					// JumpObstacle then lowers it by 5/9 of jumpHeight minus jumpLowHeight, after
					// the clamp, so it can end below m_playerBaseHeight; e.g. 9 and 4.5 drop it by
					// 2.5.
					if (cell.CellType == enCellType.JumpObstacle)
						coinPos.y -= (((jumpHeight - jumpLowHeight) / 9.0f) * 5.0f);
					
					// On North and East jump cells the arc is pulled back a fifth of a spacing (2
					// units at spacing 10); South and West are not shifted.
					if (cell.CellDirection == enCellDir.North)
						coinPos.z -= m_cellSpacing / 5f;
					if (cell.CellDirection == enCellDir.East)
						coinPos.x -= m_cellSpacing / 5f;
					
				}
				
				GameObject	coinObject;
				
				// With m_GoldCoin2 assigned the prefab is varied per coin; this branch also
				// dereferences m_GoldCoin1 and m_GoldCoin3, so those must be assigned as well.
				if (m_GoldCoin2)
				{
					GameObject curCoin = m_GoldCoin;
					int randomCoin = UnityEngine.Random.Range (0,100);
					// A 0-99 roll in bands of 16 picks m_GoldCoin, m_GoldCoin1, m_GoldCoin2 or
					// m_GoldCoin3, and 64-99 keeps m_GoldCoin, so it appears 52% of the time.
					if (randomCoin<16)
					{
						curCoin = m_GoldCoin;
					}
					else if (randomCoin >= 16 && randomCoin < 32)
					{
						curCoin = m_GoldCoin1;
					}
					else if (randomCoin >= 32 && randomCoin < 48)
					{
						curCoin = m_GoldCoin2;
					}
					else if (randomCoin >= 48 && randomCoin < 64)
					{
						curCoin = m_GoldCoin3;
					}
					
					// The yaw (goldCoinY + 360) / (v + 0.5) differs per coin; with goldCoinY 0 it
					// is 360 at v 0.5, 300 at v 0.7 and about 257 at v 0.9.
					Transform goldCoinTransform = PoolManager.Pools["Pool"].Spawn(curCoin.transform, coinPos + coinLeftRight, Quaternion.Euler(goldCoinX,(goldCoinY + 360.0f) / (v + 0.5f),goldCoinZ));
					coinObject = goldCoinTransform.gameObject;
				}
				else
				{
					Transform goldCoinTransform = PoolManager.Pools["Pool"].Spawn(m_GoldCoin.transform, coinPos + coinLeftRight, Quaternion.Euler(goldCoinX,(goldCoinY + 360.0f) / (v + 0.5f),goldCoinZ));
					coinObject = goldCoinTransform.gameObject;
					
					// Tinting happens only in this single-prefab branch and needs a Renderer on
					// the coin's root. Bands of 16 on a 0-99 roll give blue, green, red, yellow or
					// magenta, and 80-99 falls to cyan, so cyan gets 20%.
					if(gingerbreadRun==true || changeColorCoins==true)
					{
						int rmcRnd = UnityEngine.Random.Range (0,100);

						if(rmcRnd<16)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.blue;
						}
						else if(rmcRnd>=16 && rmcRnd<32)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.green;
						}
						else if(rmcRnd>=32 && rmcRnd<48)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.red;
						}
						else if(rmcRnd>=48 && rmcRnd<64)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.yellow;
						}
						else if(rmcRnd>=64 && rmcRnd<80)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.magenta;
						}
						else if(rmcRnd<=100)
						{
							coinObject.transform.GetComponent<Renderer>().material.color = Color.cyan;
						}
					}
				}
				// Every coin, whichever branch spawned it, passes through killAllAnimations before
				// it is tracked.
				killAllAnimations(coinObject.transform);
				
				// Add to the cell's assigned coin objects
				cell.m_coins.Add(coinObject);
			}
		}
	}
	
	/// <summary>
	/// May spawn one enemy on a cell, tracked in m_enemies; jump cells and any cell whose model
	/// name contains the name of one of the L tile prefabs are skipped.
	/// </summary>
	void CreateEnemies(csTempleRun.stCell cell)
	{
		// Don't create enemies on jumps or a bridge segment
		if (cell.CellType != enCellType.JumpGap && cell.CellType != enCellType.JumpObstacle)
		{
			// Matching is a substring test on the spawned model's name. m_Bridge_LTile and m_LTile
			// are read without a null check and must be assigned; the Replace_Right prefabs are
			// optional, and when missing the placeholder string keeps Contains from receiving
			// null, which would throw.
			if(cell.CellModel.gameObject.name.Contains(m_Bridge_LTile.name) == false && cell.CellModel.gameObject.name.Contains(m_LTile.name) == false)
			{
				if(cell.CellModel.gameObject.name.Contains(m_LTile_Replace_Right == null ? "nothinghere" : m_LTile_Replace_Right.name) == false)
				{
					if(cell.CellModel.gameObject.name.Contains(m_Bridge_LTile_Replace_Right == null ? "nothinghere" : m_Bridge_LTile_Replace_Right.name) == false)
					{
						// Don't always add an enemy to a cell
						if (Random.value < enemiesQuantity)
						{
							// Go left or right with any enemies?
							float bias = Random.Range(-1, 2);
							
							// Rotate to face the spawned out of the gate
							Quaternion enemyDir = Quaternion.identity;
							if (cell.CellDirection == enCellDir.North)
								enemyDir = Quaternion.Euler(0f, 180f, 0f);
							if (cell.CellDirection == enCellDir.East)
								enemyDir = Quaternion.Euler(0f, 270f, 0f);
							if (cell.CellDirection == enCellDir.West)
								enemyDir = Quaternion.Euler(0f, 90f, 0f);
							
							// ledge acts like a bias for left or right
							if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.North)
								bias = -1f;
							if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.North)
								bias = 1f;
							
							
							// ledge acts like a bias for left or right
							if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.East)
								bias = 1f;
							if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.East)
								bias = -1f;
							
							// Convert to an actual value
							Vector3 enemyLeftRight = Vector3.zero;
							if ((cell.CellDirection == enCellDir.North) || (cell.CellDirection == enCellDir.South))
								enemyLeftRight.x = bias * 0.3f;
							if ((cell.CellDirection == enCellDir.East) || (cell.CellDirection == enCellDir.West))
								enemyLeftRight.z = bias * 0.3f;
							
							// Get the base position
							Vector3 enemyPos = cell.CellPosition;
							
							// Right position on the tile
							enemyPos.y = enemiesHeight;
							
							// Figure out where on the tile we should spawn the enemy at random (exit of gate)
							float v = Random.Range(0.1f, 0.4f);
							// v starts in 0.1-0.4 and half the time is redrawn in 0.6-0.95, so the
							// enemy stands behind or ahead of the centre but never within 0.1 of a
							// spacing of it; e.g. spacing 10 gives -4 to -1 or +1 to +4.5 units.
							if (Random.value <= 0.5f)
								v = Random.Range (0.6f, 0.95f);
							
							float fZOffset = v * m_cellSpacing - (m_cellSpacing / 2);
							switch (cell.CellDirection)
							{
							case enCellDir.North: enemyPos.z += fZOffset; break;
							case enCellDir.South: enemyPos.z -= fZOffset; break;
							case enCellDir.East: enemyPos.x += fZOffset; break;
							case enCellDir.West: enemyPos.x -= fZOffset; break;
							}
							
							// The int Random.Range excludes Enemies.Length, so each prefab is
							// equally likely; the array must be non-empty, since an empty one
							// yields index 0 and throws.
							Transform enemyTransform = PoolManager.Pools["Pool"].Spawn(Enemies[Random.Range(0,Enemies.Length)].transform, enemyPos + enemyLeftRight, enemyDir);
							GameObject enemyObject = enemyTransform.gameObject;
							killAllAnimations(enemyObject.transform);
							
							cell.m_enemies.Add(enemyObject); // add to track list
						}
					}
				}
			}
			
		}
	}
	
	/// <summary>
	/// Uses the gates, rotations, lane and placement of CreateEnemies, but with bonusQuantity as
	/// the chance and bonusHeight as the default height; results go to m_bonus.
	/// </summary>
	void CreateBonus(csTempleRun.stCell cell)
	{
		// Bonus spawning logic is similar to enemy
		if (cell.CellType != enCellType.JumpGap && cell.CellType != enCellType.JumpObstacle)
		{
			if(cell.CellModel.gameObject.name.Contains(m_Bridge_LTile.name) == false && cell.CellModel.gameObject.name.Contains(m_LTile.name) == false)
			{
				if(cell.CellModel.gameObject.name.Contains(m_LTile_Replace_Right == null ? "nothinghere" : m_LTile_Replace_Right.name) == false)
				{
					if(cell.CellModel.gameObject.name.Contains(m_Bridge_LTile_Replace_Right == null ? "nothinghere" : m_Bridge_LTile_Replace_Right.name) == false)
					{
						if (Random.value < bonusQuantity)
						{
							float bias = Random.Range(-1, 2);
							
							Quaternion bonusDir = Quaternion.identity;
							if (cell.CellDirection == enCellDir.North)
								bonusDir = Quaternion.Euler(0f, 180f, 0f);
							if (cell.CellDirection == enCellDir.East)
								bonusDir = Quaternion.Euler(0f, 270f, 0f);
							if (cell.CellDirection == enCellDir.West)
								bonusDir = Quaternion.Euler(0f, 90f, 0f);
							
							if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.North)
								bias = -1f;
							if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.North)
								bias = 1f;
							if (cell.CellType == enCellType.LedgeLeft && cell.CellDirection == enCellDir.East)
								bias = 1f;
							if (cell.CellType == enCellType.LedgeRight && cell.CellDirection == enCellDir.East)
								bias = -1f;
							
							Vector3 bonusLeftRight = Vector3.zero;
							
							if ((cell.CellDirection == enCellDir.North) || (cell.CellDirection == enCellDir.South))
								bonusLeftRight.x = bias * 0.3f;
							if ((cell.CellDirection == enCellDir.East) || (cell.CellDirection == enCellDir.West))
								bonusLeftRight.z = bias * 0.3f;
							
							Vector3 bonusPos = cell.CellPosition;
							bonusPos.y = bonusHeight;
							
							float v = Random.Range(0.1f, 0.4f);
							if (Random.value <= 0.5f)
								v = Random.Range (0.6f, 0.95f);
							
							float fZOffset = v * m_cellSpacing - (m_cellSpacing / 2);
							switch (cell.CellDirection)
							{
							case enCellDir.North: bonusPos.z += fZOffset; break;
							case enCellDir.South: bonusPos.z -= fZOffset; break;
							case enCellDir.East: bonusPos.x += fZOffset; break;
							case enCellDir.West: bonusPos.x -= fZOffset; break;
							}
							
							// Object to spawn
							GameObject bonusObject = BonusMoreSpeed;

							// Random.Range(1, 4) gives 1, 2 or 3, one third each, so the
							// BonusMoreSpeed start value is always replaced. A type's own height
							// of 0 means keep bonusHeight.
							int rnd = Random.Range (1,4);
							switch (rnd)
							{

							case 1:
								bonusObject = BonusUndestructable;
								if (bonusUndestructableHeight!=0)
								{
									bonusPos.y = bonusUndestructableHeight;
								}

							break;

							case 2:
								bonusObject = BonusSlowSpeedDown;
								if (bonusSlowSpeedDownHeight!=0)
								{
									bonusPos.y = bonusSlowSpeedDownHeight;
								}
							break;

							case 3:
								bonusObject = BonusMoreSpeed;
								if (bonusMoreSpeedHeight!=0)
								{
									bonusPos.y = bonusMoreSpeedHeight;
								}				
							break;

							}
							
							// An unassigned bonus prefab means nothing spawns for that roll rather
							// than an error.
							if (bonusObject)
							{
								Transform bonusTransform = PoolManager.Pools["Pool"].Spawn(bonusObject.transform, bonusPos + bonusLeftRight, bonusDir);
								GameObject bonusObj = bonusTransform.gameObject;
								killAllParticles(bonusObj.transform);
								
								cell.m_bonus.Add(bonusObj); // add to track list
							}
						}
					}
				}
			}
			
		}
	}
	
	/// <summary>
	/// Appends one cell after prevCell and recurses until cellCount reaches m_maxCells. Returns
	/// false only when called at the limit; otherwise true, whatever the recursion returned. Each
	/// cell adds one stack frame, so a large m_maxCells means deep recursion.
	/// </summary>
	bool CreateNextCell (stCell prevCell, int cellCount)
	{
		// See if we have a full load of level geometry
		if (cellCount >= m_maxCells)
			return false;
		
		// Create the next cell
		stCell cell = new stCell(Vector3.zero, enCellDir.North, enCellType.Run);

		// Set the cell theme to the same as the previous
		cell.CellTheme = prevCell.CellTheme;

		// Position the cell in the right place based on previous cell direction
		// Cells are placed in a continuous line
		Vector3 xPos = prevCell.CellPosition;
		// Every cell made here keeps the constructor's Run type and the predecessor's theme.
		// Height depends only on theme: Stone at m_tileBaseHeightRuin, any other theme at
		// m_tileBaseHeightBridge, whatever prevCell's y.
		xPos.y = (cell.CellTheme == enCellTheme.Stone ? m_tileBaseHeightRuin : m_tileBaseHeightBridge);
		// The new cell lies one spacing along prevCell's direction, e.g. a North predecessor at z
		// 20 with spacing 10 puts it at z 30.
		switch (prevCell.CellDirection)
		{
		case enCellDir.North:
			xPos.z += m_cellSpacing;
			break;
			
		case enCellDir.South:
			xPos.z -= m_cellSpacing;
			break;
			
		case enCellDir.East:
			xPos.x += m_cellSpacing;
			break;
			
		case enCellDir.West:
			xPos.x -= m_cellSpacing;
			break;
		}
		// Assign settings to our cell
		cell.CellPosition = xPos;
		// The direction is inherited first and only then may be turned, so a turn moves where the
		// following cell goes, not where this one sits.
		cell.CellDirection = prevCell.CellDirection;
		
		// Decide if a cell is a turning cell - but not at the start of a level
		bool turningCell = (cellCount <= 2) ? false : (Random.Range(0f, 1f) > 0.65f) ? true : false;
		// The first three calls (cellCount 0-2) never turn; after that each cell turns with a 35%
		// chance (roll above 0.65).
		if (turningCell)
		{
			// Select the turn direction - we make sure that the turning alternates with each cell
			float turn = (m_lastTurnDir < 0f) ? -0.5f : 0.5f;
			// The sign of m_lastTurnDir picks the side and is then flipped, so successive turns
			// alternate; e.g. -1 turns left now and leaves +1 for the next turn. A value of 0
			// would stay 0 and always turn right.
			m_lastTurnDir = m_lastTurnDir * -1f;
			
			// Turn based on the given direction
			switch (cell.CellDirection)
			{
			// A negative turn goes to the travel direction's left (North to West, East to North),
			// a positive one to its right.
			case enCellDir.North: cell.CellDirection = (turn < 0.0F) ? enCellDir.West : enCellDir.East; break;
			case enCellDir.South: cell.CellDirection = (turn < 0.0F) ? enCellDir.East : enCellDir.West; break;
			case enCellDir.East: cell.CellDirection = (turn < 0.0F) ? enCellDir.North : enCellDir.South; break;
			case enCellDir.West: cell.CellDirection = (turn < 0.0F) ? enCellDir.South : enCellDir.North; break;
			}
		}
		
		// Update neighbour pointers in cells
		if (prevCell.CellDirection == enCellDir.North)
		{
			// Links follow prevCell's direction, the side the new cell was placed on, not the new
			// cell's possibly turned direction; CreateScenery reads these links to find open
			// sides.
			prevCell.NeighbourN = cell;
			cell.NeighbourS = prevCell;
		}
		if (prevCell.CellDirection == enCellDir.South)
		{
			prevCell.NeighbourS = cell;
			cell.NeighbourN = prevCell;
		}
		if (prevCell.CellDirection == enCellDir.East)
		{
			prevCell.NeighbourE = cell;
			cell.NeighbourW = prevCell;
		}
		if (prevCell.CellDirection == enCellDir.West)
		{
			prevCell.NeighbourW = cell;
			cell.NeighbourE = prevCell;
		}
		
		// Add the new cell
		m_cells.Add(cell);
		
		// Recurse for a new cell
		CreateNextCell(cell, cellCount+1);
		
		// Reached only after the whole recursive chain is built, so m_cells then holds every new
		// cell in placement order.
		return true;
	}
}
