using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Drareria;

/// <summary>
/// Creates blocks on a grid around the player, one at a time, nearest first.
/// </summary>
public class DCWorld : MonoBehaviour
{
    public Transform playerController; //The player controller that is generating terrain around.
    public Material[] Materials; //The definitions for the materials to use on new blocks.
    public int cellSize = 16; //The size of the new terrain blocks. This shouldn't be changed at runtime, or will cause weird issues.
    public bool GenerateTangents = false; //Should the blocks generate those darned tangents.
    public bool UseDualContour = false; //Passed on to every new block.

    //Internal-use variables.
    private Dictionary<Vector3, DCBlock> pagingCells; //The dictionary of blocks, indexed by their scaled position.
    private List<Vector3> cellsToGen; //Which blocks need to be generated.
    private bool buildingBlock; //Is it currently building a block? If so, block all further block generation until it is finished building.

    private int LookAhead = 4; //Look Ahead length -- automatically increases and decreases.
    static Vector3 playerPosition; //The player's absolute position.

    // Use this for initialization
    private void Start()
    {
        if (playerController == null) Debug.LogError("Player component of DynamicTerrainGen must be linked!");
        if (Materials == null) Debug.LogError("Material of DynamicTerrainGen must be linked!");
        pagingCells = new Dictionary<Vector3, DCBlock>();
        cellsToGen = new List<Vector3>();


        MarchingCubes.AMBO_RAYS = 16;
        MarchingCubes.FAST_AMBO = false;
    }

    private void Update()
    {
        //Update the player's absolute position.
        playerPosition = new Vector3(-1, -1, -1) + transform.InverseTransformPoint(playerController.transform.position) / cellSize;

		// Only one block builds at a time. GenerateNewCell clears the flag.
		if (buildingBlock) return;
        //Check if we need to build more blocks.

        Vector3 pos = Vector3.zero;
        CheckBlocksNearPlayer();

        while (cellsToGen.Count > 0)
        {
            //Retrieve any cells which need to be generated

            pos = cellsToGen[0];

            // Stops for this frame if the head entry is more than 10 blocks away, leaving it
            // queued.
            if (Vector3.SqrMagnitude(pos - playerPosition) > 100)
                return;

            cellsToGen.RemoveAt(0);

            // Duplicate and already built entries are dropped here.
            if (!pagingCells.ContainsKey(pos))
            {
				buildingBlock = true;
				StartCoroutine (GenerateNewCell ((int)pos.x, (int)pos.y, (int)pos.z));
                return;
            }
        }

        if (buildingBlock)return;
    }

    private static int CompareToPlayer(Vector3 x, Vector3 y)
    {
        if ((playerPosition - x).sqrMagnitude < (playerPosition - y).sqrMagnitude)
            return -1;
        return 1;
    }

    /// <summary>
    /// Checks whether there are blocks the player is near, but they are not actually in the cell dictionary.
    /// </summary>
    private void CheckBlocksNearPlayer()
    {
        Vector3 pPos = playerPosition;
        // The upper bound is exclusive and the cast truncates toward zero. -0.5 counts as 0.
        for (int i = (int)pPos.x - LookAhead; i < (int)pPos.x + LookAhead; i++)
        {
            for (int ii = (int)pPos.y - LookAhead; ii < (int)pPos.y + LookAhead; ii++)
            {
                for (int iii = (int)pPos.z - LookAhead; iii < (int)pPos.z + LookAhead; iii++)
                {
                    Vector3 pos = new Vector3(i, ii, iii);
                    if (!pagingCells.ContainsKey(pos))
                        cellsToGen.Insert(0, pos);
                        
                }
            }
        }

        // Widens each frame until the first block exists, then stays at 2.
        if (pagingCells.Count == 0)
        {
            LookAhead++;
        }
        else
        {
            LookAhead = 2;
        }

    }
	private IEnumerator GenerateNewCell(int x, int y, int z)
	{
        GameObject child = GameObject.CreatePrimitive(PrimitiveType.Plane);
        // Parented keeping its local values, so the cell lies in the world's own space, as the
        // player's cell does.
        child.transform.localPosition = new Vector3(x, y, z) * cellSize;
        child.transform.SetParent(transform, false);
        child.transform.localScale = Vector3.one;
        child.GetComponent<MeshFilter>().mesh.Clear();
        child.tag = "Sculptable";
        child.layer = 8;

        DCBlock newGen = child.AddComponent<DCBlock>();
        newGen.UseDualContour = UseDualContour;
		newGen.GenerateTangents = GenerateTangents;

        // Each grid has 6 more samples per axis than the block spacing, so neighbours overlap.
        // cellSize 16 gives 22.
        yield return StartCoroutine(newGen.Go(cellSize + 6, Materials));

        // Links both ways with built blocks in the 3x3x3 cube. Each position is queued before the
        // first entry farther from the player.
        for (int i = x - 1; i <= x + 1; i++)
        {
            for (int ii = y - 1; ii <= y + 1; ii++)
            {
                for (int iii = z - 1; iii <= z + 1; iii++)
                {
                    Vector3 pos = new Vector3(i, ii, iii);
                    DCBlock newNeighbor;
                    if (pagingCells.TryGetValue(pos, out newNeighbor))
                    {
                        newGen.AddNeighbor(newNeighbor.gameObject);
                        newNeighbor.SendMessage("AddNeighbor", child);
                    }

                    float compareValue = (new Vector3(i, ii, iii) - playerPosition).sqrMagnitude;
                    int index = 0;

                    for (index = 0; index < cellsToGen.Count; index++)
                    {
                        if ((cellsToGen[index] - playerPosition).sqrMagnitude > compareValue)
                        {
                            cellsToGen.Insert(index, pos);
                            break;
                        }
                    }
                    if (index == cellsToGen.Count)
                        cellsToGen.Add(pos);
                }
            }
        }

        // Registered only once built; buildingBlock blocks a second start meanwhile.
        pagingCells.Add(new Vector3(x, y, z), newGen);
		buildingBlock = false;
        
	}
}
