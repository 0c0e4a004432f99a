using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drareria Terrain Component
/// 
/// This is the property component which you attach to your object.
/// </summary>
[Serializable, ExecuteInEditMode]
public class DrareriaTerrain : SavableTerrain, Drareria.VoxelBlockMessages
{
    #region Parameters

    // Paging breakout and gen distance parameters
    public bool Paging = true;
    /// <summary>
    /// Compared in world units: cell distance times CellSize times the x lossy scale read at Start
    /// must be below this for a cell to be queued while paging.
    /// </summary>
    public float UnloadDistance = 500.0f;
    public Transform playerController;
    public bool DynamicGeneration = true;

    // Sculpt Parameters
    public bool RealTimeSculpting = true;

    // Multi-level of detail
    public bool EnableLOD;
    [System.NonSerialized]
    public int LODLevels = 3;
    public float[] LODDistance = new float[3] { 100.0f, 300.0f, 600.0f };

    // Major parameters
    public DensityInterface DensityProvider;
    public Material[] Materials = new Material[1];
    public int CellSize = 8;
    [Range(0.0f, 1.0f)]
    public float WorldSmoothness = 1.0f;
    public Texture2D TerrainMap;

    // Mesh operations & parameters
    public bool UseMultiThreading = true;
    public bool PAINT_COLORS = false;
    public bool GenerateTangents = false;
    public bool CalculateAmbOcc = false;
    /// <summary>
    /// This caps how many blocks build at once. Update raises it by one each frame under 0.04 s and
    /// otherwise resets it to 8 or 4, so at a steady 60 fps it grows by 60 per second.
    /// </summary>
    int BUILD_NUM = 16;
    /// <summary>
    /// This is the scan radius in cells around the player. A pass visits (2*LookAhead+1)^3 keys, so
    /// a radius of 2 means 125.
    /// </summary>
    int LookAhead = 1;
    public Color DefaultColor = Color.white;
    [Range(1, 32)]
    public int GutterSize = 2;
    public bool UseDualContour = false;
    [Range(0, 2)]
    public float CurtainLength = 0.5f;
    [Range(1, 64)]
    public int AmbientRayCount = 8;
    public bool FastAmbient = true;

    [Range(0, 1000)]
    public int MaximumLookAhead = 128;

    #endregion

    #region Machinery

    // Singleton Instance
    static DrareriaTerrain _instance;

    /// <summary>
    /// Singleton instance of Drareria Terrain
    /// </summary>
    public static DrareriaTerrain instance
    {
        get
        {
            // This finds or creates a Unity object, so it must run on the main thread.
            if (_instance == null)
            {
                // Attempt to fetch from scene
                _instance = FindObjectOfType(typeof(DrareriaTerrain)) as DrareriaTerrain;

                if (_instance == null)
                {   // No terrain in scene; create new
                    var go = new GameObject("DrareriaTerrain");
                    // AddComponent runs Awake at once, and with no DensityProvider linked it logs
                    // the warning.
                    _instance = go.AddComponent<DrareriaTerrain>(); // Does not force a reset()
                }
            }

            return _instance;
        }
    }

    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    public void Awake()
    {
        if (DensityProvider == null)
        {
            Debug.LogWarning("Density Generator of Drareria Terrain must be supplied for surface generation to operate. Place a data/density generator script on a game object and link it to Drareria Terrain.");
        }

        // Load cubes based on setting.
        if (UseDualContour == true)
        {
            // These fields are static, so they apply to every terrain, and the last instance to
            // run Awake sets them.
            Drareria.MarchingCubes.USE_CURTAINS = CurtainLength;
            Drareria.MarchingCubes.AMBO_RAYS = AmbientRayCount;
            Drareria.MarchingCubes.FAST_AMBO = FastAmbient;
        }
        else
        {
            Drareria.MarchingCubes.USE_CURTAINS = CurtainLength;
            Drareria.MarchingCubes.AMBO_RAYS = AmbientRayCount;
            Drareria.MarchingCubes.FAST_AMBO = FastAmbient;
        }

    }

    /// <summary>
    /// Just runs Awake.
    /// </summary>
    public void OnEnable()
    {
        // This reapplies the static settings after a disable and enable, including in edit mode.
        // On first load Awake runs twice, so its warning can log twice.
        this.Awake();
    }

    Vector3 myLossyScale;

    /// <summary>
    /// Start
    /// </summary>
    public void Start()
    {
        // This is read once, so later scale changes do not affect the unload distance test.
        myLossyScale = transform.lossyScale;

        if (Application.isPlaying)
        {
            if (DensityProvider == null)
            {
                Debug.LogError("Density Generator of Drareria Terrain is not linked, operation will be disabled.");
                // Only Update stops; the rest of Start still runs.
                enabled = false;
            }

            // We can't do dynamic generation without a play guy.
            if (playerController == null)
            {
                // If we're paging or dynamic generating
                if (DynamicGeneration || Paging)
                {
                    // Notify
                    Debug.LogWarning("Player component of DrareriaTerrain must be linked for paging and dynamic generation to function!");

                    // Get player by searching for a tag
                    GameObject startObj = GameObject.FindGameObjectWithTag("Player");
                    if (startObj != null)
                    {
                        Debug.LogWarning("Using first game object with 'Player' tag.");
                        playerController = startObj.transform;
                    }

                    // If all else fails...use main camera
                    if (startObj == null)
                    {
                        // Update reads playerController every frame, so it must be set whenever
                        // paging or dynamic generation is on.
                        playerController = Camera.main.transform;
                    }
                }
            }
        }
        if (Materials == null)
        {
            Debug.LogWarning("Material of Drareria Terrain must be linked, or your world will not be textured.");
        }
        // Order matters: prefab, then lookup settings, then mapping existing children, all before
        // the queues exist.
        BuildAssetList();
        LoadMyCubes();
        BuildCellMap();

        cellsToGen = new List<Vector3>();
        workingStack = new List<Vector3>();

        if (Application.isPlaying)
        {
            // This starts one background loop that runs until Loom.terminate is set.
            CellGenLoop();
        }
    }

    /// <summary>
    /// Build Asset List
    /// </summary>
    protected void BuildAssetList()
    {
        // The prefab must be named block_prefab inside a Resources folder. GenerateNewCell retries
        // the load once per cell.
        blockPrefab = (GameObject)(Resources.Load("block_prefab"));

        if (blockPrefab == null)
        {
            Debug.LogError("Can't find Block Prefab. Generation cannot continue.");
        }
    }
   
    #region World & Terrain Generation

    /// <summary>
    /// Load lookup tables
    /// </summary>
    public void LoadMyCubes()
    {
        try
        {
            if (UseDualContour == true)
            {
                Drareria.MarchingCubes.Smoothness = WorldSmoothness;
            }

        }
        catch (System.Exception em)
        {
            Debug.LogError(em.Message);
            Drareria.MarchingCubes.Smoothness = WorldSmoothness;
        }
    }

    // This keeps track of each voxel block by ID
    // and is the main storage structure in the Terrain object
    [SerializeField]
    [HideInInspector]
    Dictionary<Vector3, VoxelBlock> pagingCells;

    // We generate cells off this list. If something's in this list,
    // the cell contained will be generated.
    List<Vector3> cellsToGen;

    // Sometimes we need something to keep track of what cells are
    // being generated so we don't do them twice. This is that thing.
    List<Vector3> workingStack;

    // Keeps track of how many blocks are being generated; volatile, so that Save's wait reads it
    // afresh on each pass.
    volatile int buildingBlockCount = 0;

    // The prefab of the game object containing a voxel block script
    [HideInInspector]
    public GameObject blockPrefab;

    /// <summary>
    /// Build Cell Map
    /// </summary>
    public void BuildCellMap()
    {
        // This rebuilds the map from child objects whose names hold their key in the "(x, y, z)"
        // form written by GenerateNewCell.
        if (pagingCells == null)
        { pagingCells = new Dictionary<Vector3, VoxelBlock>(); }
        else
        {
            pagingCells.Clear();
        }

        if (transform.childCount > 0)
        {
            // Look over children
            for (int ii = transform.childCount - 1; ii >= 0; ii--)
            {
                // Get child
                Transform child = transform.GetChild(ii);

                // Convert to vector3
                Vector3 key = GetVector3(child.name);

                // Ensure integers
                key.x = Mathf.RoundToInt(key.x);
                key.y = Mathf.RoundToInt(key.y);
                key.z = Mathf.RoundToInt(key.z);

                // Fetch comp
                VoxelBlock comp = child.GetComponent<VoxelBlock>();

                /////////////////////////////////////
                // Is this a valid child?
                /////////////////////////////////////
                if (comp != null)
                {
                    /////////////////////////////////////
                    // Is it already mapped?
                    /////////////////////////////////////
                    if (pagingCells.ContainsKey(key) == false)
                    {
                        ///////////////////////
                        // Insert into hash
                        ///////////////////////
                        pagingCells.Add(key, comp);

                        // Children are walked last to first and duplicate keys are skipped, so the
                        // highest-index child wins.
                        SetVoxelBlockParams(comp);

                        // Both sides are linked, so each pair is joined when the later of the two
                        // is mapped.
                        CheckNeighbors(key, comp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Find Blocks In Area
    /// </summary>
    /// <param name="area"></param>
    /// <returns></returns>
    public Collider[] FindBlocksInArea(Bounds area)
    {
        // This moves world bounds into key space, meaning local position divided by CellSize. A
        // local centre of (80, 0, 16) with CellSize 8 becomes (10, 0, 2).
        area.center = transform.InverseTransformPoint(area.center) / CellSize;
        area.extents = transform.InverseTransformDirection(area.extents) / CellSize;
        // Keys mark block origins, not centres, so two cells of padding catch blocks that start
        // outside the area but overlap it.
        area.extents += Vector3.one * 2.0f;

        List<Collider> output = new List<Collider>();

        // This walks over every cell.
        foreach (KeyValuePair<Vector3, VoxelBlock> cell in pagingCells)
        {
            if (cell.Value!= null && area.Contains(cell.Key) == true)
            {
                // A block without a Collider adds null to the result.
                output.Add(cell.Value.GetComponent<Collider>());
            }
        }

        return output.ToArray();
    }

    public void SetVoxelBlockParams(VoxelBlock vb)
    {
        vb.SetParameters(this);
        // The block object must carry a MeshCollider.
        vb.gameObject.GetComponent<MeshCollider>().enabled = true;
    }

    private void CheckNeighbors(Vector3 id, VoxelBlock vb)
    {
        VoxelBlock neighbor;

        for (int xx = -1; xx <= 1; xx++)
        { for (int yy = -1; yy <= 1; yy++)
            { for (int zz = -1; zz <= 1; zz++)
                {
                    Vector3 offset = new Vector3(xx, yy, zz);

                    neighbor = null;

                    pagingCells.TryGetValue(id + offset, out neighbor);

                    // Link with existing neighbors
                    if (neighbor != null)
                    {
                        neighbor.AddNeighbor(vb);
                        vb.AddNeighbor(neighbor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when a child block is destroyed
    /// </summary>
    /// <param name="data"></param>
    public void NotifyChildDeath(Drareria.VoxelBlockMessagesData data)
    {
        Vector3 key = -Vector3.one;

        /////////////////////////////////
        // Custom data is passed from notification
        // when it "dies".
        /////////////////////////////////
        if (data.custom_data != string.Empty)
        {
            // custom_data carries the key in the text form GetVector3 reads.
            key = GetVector3(data.custom_data);
        }

        /////////////////////////////////
        // Remove if dead
        /////////////////////////////////
        if (pagingCells != null)
        {
            // These are locked because the worker loops read and change the same collections.
            lock (pagingCells)
            {
                pagingCells.Remove(key);
            }
        }

        /////////////////////////////////
        // Remove from working stack
        /////////////////////////////////
        if (workingStack != null)
        {
            lock (workingStack)
            {
                workingStack.Remove(key);
            }
        }
    }

    private void NotifyChildBirth(KeyValuePair<Vector3, VoxelBlock> block)
    {
        // A key already mapped keeps its first block. Locked, as the worker loops read the map.
        lock (pagingCells)
        {
            if (pagingCells.ContainsKey(block.Key) == false)
            {
                pagingCells.Add(block.Key, block.Value);
            }
        }
    }

    void Update()
    {
        ////////////////////////////////////
        // If we're dynamically changing the world
        ////////////////////////////////////
        if (Application.isPlaying == false || (DynamicGeneration == false && Paging == false)) { return; }

        // 0.04 s is 25 fps.
        if (Time.smoothDeltaTime < 0.04)
        { BUILD_NUM++; }
        else
        { BUILD_NUM = UseMultiThreading ? 8 : 4; }

        ////////////////////////////////////
        // Start next cell gen
        ////////////////////////////////////
        playerPosition = new Vector3(-1, -1, -1) + (transform.InverseTransformPoint(playerController.transform.position) / CellSize);

        // The position set above is in cell units, shifted by -1 on each axis, and is a static
        // read by the worker threads.
        BuildNextCell();
    }

    bool working = false; // Keep track of whether a new cube checker is running 

    // Keeps track of what cube the player is in and
    // segment all nearby cells for parallelism
    void BuildNextCell()
    {
        // This flag lets only one neighbourhood scan run at a time. It is set here and cleared on
        // the worker.
        if (working == true) { return; }

        working = true;

        Loom.RunAsync(() =>
        {
            CheckBlocksNearPlayer();
            working = false; return;
        }
        );
        return;
    }

    void CellGenLoop()
    {
        if (Application.isPlaying == false) { return; }

        Loom.RunAsync(() =>
        {
            bool known = false;
            Vector3 check = Vector3.zero;
            while (Loom.terminate == false)
            {
                try
                {
                    // The loop idles while the queue is empty or BUILD_NUM builds are already
                    // running.
                    if (cellsToGen == null || buildingBlockCount >= BUILD_NUM || cellsToGen.Count <= 0)
                    { }
                    else
                    {
                        // Sort by closest to player, from one copy of the static that Update rewrites,
                        // under the lock that the other writers of the list take.
                        Vector3 from = playerPosition;
                        lock (cellsToGen)
                        { cellsToGen.Sort((x, y) => { float xd = (x - from).sqrMagnitude; return (xd.CompareTo((y - (from)).sqrMagnitude)); }); }

                        lock (cellsToGen)
                        { check = cellsToGen[0]; }

                        lock (pagingCells)
                        { known = pagingCells.ContainsKey(check); }

                        lock (workingStack)
                        { known = known || workingStack.Contains(check); }

                        // Cells can't be started twice.
                        if (!known)
                        {

                            lock (workingStack)
                            { workingStack.Add(check); }

                            lock (cellsToGen)
                            { cellsToGen.Remove(check); }

                            // This is incremented on the worker and decremented by GenerateNewCell
                            // on the main thread, each atomically.
                            System.Threading.Interlocked.Increment(ref buildingBlockCount);

                            // This copies the key because the loop keeps overwriting check before
                            // the queued action runs.
                            Vector3 cellKey = check;
                            // Instantiate and coroutines need the main thread.
                            Loom.QueueOnMainThread(() =>
                            {
                                // Keys are whole numbers, so the casts lose nothing.
                                StartCoroutine(GenerateNewCell((int)(cellKey.x), (int)(cellKey.y), (int)(cellKey.z)));
                            }
                            );

                        }
                        else
                        {
                            // Don't remove blocks that are already gened...
                            lock (cellsToGen)
                            { cellsToGen.Remove(check); }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message + ". " + e.StackTrace);
                }

                // The 1 ms sleep keeps the idle loop from spinning a core.
                System.Threading.Thread.Sleep(1);
            }

        }
        );
    }

    // Compare the distance between player and x and player and y
    // -1 := x closer than y
    //  1 := otherwise
    static Vector3 playerPosition;
    /// <summary>
    /// This never returns 0; equal distances give 1.
    /// </summary>
    private static int CompareToPlayer(Vector3 x, Vector3 y)
    {
        if ((playerPosition - x).sqrMagnitude < (playerPosition - y).sqrMagnitude) { return -1; }
        else { return 1; }
    }

    void CheckBlocksNearPlayer()
    {
        // Copying once gives every key in this pass the same centre while Update rewrites the
        // static.
        Vector3 _playerPosition = playerPosition; // This prevent concurrency problems.
        _playerPosition.x = Mathf.RoundToInt(_playerPosition.x);
        _playerPosition.y = Mathf.RoundToInt(_playerPosition.y);
        _playerPosition.z = Mathf.RoundToInt(_playerPosition.z);

        // Works out to be an infinite terrain generator with this Loop!
        for (int xx = -LookAhead; xx < LookAhead + 1; xx++)
        {
            for (int yy = -LookAhead; yy < LookAhead + 1; yy++)
            {
                for (int zz = -LookAhead; zz < LookAhead + 1; zz++)
                {

                    Vector3 offset = new Vector3(xx, yy, zz);

                    Vector3 key = offset + _playerPosition;

                    // If no key, create key (if we need to generate, will be caught by loop). The
                    // main thread adds and removes cells under these locks.
                    bool known;
                    lock (pagingCells)
                    { known = pagingCells.ContainsKey(key); }
                    lock (workingStack)
                    { known = known || workingStack.Contains(key); }
                    if (!known)
                    {
                        // Cells already built or being built are skipped.
                        InsertInCellsToGen(key, _playerPosition);
                    }
                }
            }
        }

        // Dynamic world size
        if (cellsToGen.Count == 0 && (LookAhead * CellSize) < MaximumLookAhead)
        {
            // The radius grows by one only when the queue is empty and under the cap, otherwise it
            // shrinks by one, never below 2. With CellSize 8 and a cap of 128 it tops out at 16,
            // or 35937 keys per pass.
            LookAhead++;
        }
        else
        {
            LookAhead = LookAhead > 2 ? LookAhead - 1 : 2;
        }
    }

    void CreateNeighborsFor(Vector3 block)
    {
        // The casts truncate toward zero.
        int bX = (int)block.x;
        int bY = (int)block.y;
        int bZ = (int)block.z;

        for (int xx = bX - 1; xx < bX + 2; xx++)
        {
            for (int yy = bY - 1; yy < bY + 2; yy++)
            {
                for (int zz = bZ - 1; zz < bZ + 2; zz++)
                {
                    Vector3 key = new Vector3(xx, yy, zz);

                    // Neighbours needed for sculpting jump ahead of nearer cells.
                    InsertInCellsToGen(key, playerPosition, true);
                }
            }
        }


    }

    void InsertInCellsToGen(Vector3 block, Vector3 playerPos, bool insertAtTop = false)
    {
        // The list is null until Start creates it.
        if (cellsToGen == null) { return; }

        lock (cellsToGen)
        {
            // If this cube is already in the list,
            // get rid of it first.
            cellsToGen.Remove(block);

            // What's the square mag of the block vector from the player's location?
            float cellToPlayerSqrMag = (block - playerPos).sqrMagnitude;

            // If paging and in unload distance,
            // or if not paging
            if (Paging == false ||
                ((Paging == true) && (Mathf.Sqrt(cellToPlayerSqrMag) * (CellSize * myLossyScale.x)) < UnloadDistance)
               )
            {

                // This is reached only when the distance test passed. With CellSize 8 and scale 1,
                // 40 cells gives 320 and is queued under 500, while 70 cells gives 560 and is not.
                int findLocation = 0;
                if (insertAtTop == true)
                {
                    cellsToGen.Insert(0, block);
                }
                else
                {
                    // A linear scan keeps the list nearest first, and its cost grows with queue
                    // length.
                    for (findLocation = 0; findLocation < cellsToGen.Count; findLocation++)
                    {
                        // If the distance to block[i] from player > than dist, insert at i
                        if ((cellsToGen[findLocation] - playerPosition).sqrMagnitude > cellToPlayerSqrMag)
                        {
                            cellsToGen.Insert(findLocation, block);
                            break;
                        }
                    }
                    // Insert block at end of list if it's the farthest away.
                    if (findLocation == cellsToGen.Count)
                    {
                        // This is reached only when no farther cell was found. After an insert the
                        // count has grown, so findLocation stays below it.
                        cellsToGen.Add(block);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine for building cells
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    IEnumerator GenerateNewCell(int x, int y, int z)
    {
        Vector3 key = new Vector3(x, y, z);

        // A: Create New Cube
        if (blockPrefab == null)
        {
            BuildAssetList();
        }

        if (blockPrefab == null)
        {
            yield break;
        }

        GameObject child = (GameObject)GameObject.Instantiate(blockPrefab);
        child.transform.parent = transform;
        // Key (2, 0, -1) with CellSize 8 sits at local (16, 0, -8).
        child.transform.localPosition = key * CellSize;
        child.transform.localScale = Vector3.one * CellSize;
        // BuildCellMap, GenCallback and sculpting read the key back from this name, so the format
        // must stay parseable by GetVector3.
        child.name = "(" + x + ", " + y + ", " + z + ")";
        child.tag = "Sculptable";
        child.layer = 8; // Raycasting

        VoxelBlock newGen = child.GetComponent<VoxelBlock>();

        SetVoxelBlockParams(newGen);

        lock (pagingCells)
        {
            // Add throws on an existing key. CellGenLoop checks the map and workingStack before
            // starting a cell.
            pagingCells.Add(key, newGen);
        }

        // B: Call gen coroutine.
        yield return StartCoroutine(
            newGen.Go(Materials, DensityProvider.GetDensityValueDelegate,
                new Drareria.Triplet(CellSize, CellSize, CellSize),
                GutterSize, DefaultColor, GenCallback, DynamicGeneration, false)
            );


        // This frees a build slot only after Go has finished.
        System.Threading.Interlocked.Decrement(ref buildingBlockCount);

        yield break;
    }

    void GenCallback(VoxelBlock newGen, bool hasMesh)
    {
        if (newGen != null)
        {
            // 1: Front load neighbors
            Vector3 id = GetVector3(newGen.gameObject.name);
            SetNeighborsFor((int)id.x, (int)id.y, (int)id.z, hasMesh);

            // 2: Remove from work stack
            Vector3 key = GetVector3(newGen.name);

            lock (workingStack)
            { workingStack.Remove(key); }
        }
    }

    /// <summary>
    /// This runs on a worker. Missing neighbours are queued only when this block produced a mesh,
    /// so empty space stops spreading generation.
    /// </summary>
    void SetNeighborsFor(int x, int y, int z, bool hasMesh)
    {
        Loom.RunAsync(() =>
        {
            VoxelBlock block, neighbor;

            // 1: Get the block
            lock (pagingCells)
            { pagingCells.TryGetValue(new Vector3(x, y, z), out block); }

            if (block == null) { return; }

            // 2: Attempt to fetch all 26 neighbors, we should be in range
            try
            {
                bool found = false;
                for (int xx = x - 1; xx <= x + 1; xx++)
                {
                    for (int yy = y - 1; yy <= y + 1; yy++)
                    {
                        for (int zz = z - 1; zz <= z + 1; zz++)
                        {
                            if (xx == x && yy == y && zz == z)
                                continue;
                            Vector3 nid = new Vector3(xx, yy, zz);

                            // Fetch neighbor
                            lock (pagingCells)
                            { found = pagingCells.TryGetValue(nid, out neighbor); }

                            if (found)
                            {
                                block.AddNeighbor(neighbor);
                                neighbor.AddNeighbor(block);
                            }
                            else if (DynamicGeneration && hasMesh)
                            {
                                // Generate this neighbor!
                                InsertInCellsToGen(nid, playerPosition);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.StackTrace + ", " + ex.Message);
            }
        }
        );
    }

    ///////////////////////////////////
    // Isosurface Sculpting Op
    ///////////////////////////////////
    /// <summary>
    /// Op to perform sculpt action over all affected blocks
    /// </summary>
    /// <param name="sp"></param>
    public virtual void PerformSculptAction(SculptParameters sp)
    {
        bool recursiveGen = false;
        List<VoxelBlock> sculpted = new List<VoxelBlock>();
        List<VoxelBlock> visited = new List<VoxelBlock>();
        List<VoxelBlock> queue = new List<VoxelBlock>();

        queue.Add(sp.hitObject.GetComponent<VoxelBlock>());

        // This is a breadth-first walk from the hit block, spreading only through blocks the
        // sculpt touches.
        while (queue.Count > 0)
        {
            var current = queue[0];
            queue.RemoveAt(0);

            if (current != null)
            {
                if (current.SculptHasImpact(sp))
                {
                    sculpted.Add(current);

                    // With fewer than 26 neighbours some surrounding blocks are absent. They are
                    // queued first, and no block is sculpted in this call.
                    if (current.neighbors.Count < 26)
                    {
                        // -> We'll redo after this function
                        CreateNeighborsFor(GetVector3(current.name));

                        recursiveGen = true;
                    }

                    foreach (VoxelBlock neighbor in current.neighbors)
                    {
                        // List.Contains is linear, so cost grows quadratically with affected
                        // blocks.
                        if (queue.Contains(neighbor) == false && visited.Contains(neighbor) == false && sculpted.Contains(neighbor) == false)
                        {
                            queue.Add(neighbor);
                        }
                    }
                }
                else
                {
                    visited.Add(current);
                }
            }
        }

        if (recursiveGen == false)
        {
            foreach (VoxelBlock block in sculpted)
            {
                block.DoSculpt(sp);
            }
        }
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Save
    /// 
    /// This functions when the data provider is serializable as well, or you can write a custom save function.
    /// </summary>
    public override void Save()
    {
        while (buildingBlockCount > 0) { /* Wait until all background tasks are completed */ }
        // CellGenLoop idles while the count is at BUILD_NUM, until Update raises BUILD_NUM past
        // it. The same amount comes off at the end, so builds started meanwhile keep their count.
        int held = BUILD_NUM;
        System.Threading.Interlocked.Add(ref buildingBlockCount, held);

        Debug.Log("Saving all cells...");

        // A copy taken under the lock, as the main thread adds and removes cells while this runs.
        KeyValuePair<Vector3, VoxelBlock>[] cells;
        lock (pagingCells)
        { cells = pagingCells.ToArray(); }
        foreach (KeyValuePair<Vector3, VoxelBlock> kv in cells)
        {
            kv.Value.Save();
        }

        Debug.Log("SaveAllCells done!");
        System.Threading.Interlocked.Add(ref buildingBlockCount, -held);
    }

    #endregion
}
