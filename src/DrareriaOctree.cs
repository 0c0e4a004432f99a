/*
 * Drives an octree of terrain blocks from one scene component: Start sets up play-mode state,
 * builds per-level LOD materials and finds or creates the root OctreeBlock child. Each frame
 * Update recentres a query box two units below the main camera and hands it to the root, while
 * DoQueue runs block work that other code posts through QueueUpdate. Posted work waits in
 * holdingQueue, is merged by priority into UpdateQueue, is re-sorted through Loom.RunAsync every
 * WorldUpdateTime seconds, and a bounded number of entries run per frame. Outside play mode queued
 * work runs at once and the root is built with an editor callback. Sculpting is forwarded to every
 * block whose bounds meet the brush.
 */
using UnityEngine;
using System.Collections;
using Drareria;
using System.Collections.Generic;
using System;

[Serializable]
public class DrareriaOctree : DrareriaTerrain
{
    static DrareriaOctree _instance;
    [SerializeField][HideInInspector]
    OctreeBlock treeRoot;
    [SerializeField][HideInInspector]
    bool ShowParentBlocks = false;
    /// <summary>
    /// LODMaterials, LODLevels and LODDistances are all rebuilt with one entry per level by
    /// BuildLODMaterials, so values set in the inspector are overwritten.
    /// </summary>
    [HideInInspector]public Material[] LODMaterials;
    [HideInInspector]
    public float[] LODLevels;
    public float[] LODDistances;
    /// <summary>
    /// ActivationScale multiplies, and ActivationOffset adds to, each level size to give that
    /// level's entry in LODDistances.
    /// </summary>
    public float ActivationOffset = 0.0f;

    public float SmallestTesselation = 8;
    public float ActivationScale = 1;
    /// <summary>
    /// Period in seconds between queue sorts in DoQueue; a quarter of it throttles
    /// DisplayForLocation in play mode, so 0.2 gives a check every 0.05 s.
    /// </summary>
    public float WorldUpdateTime = 0.2f;
    /// <summary>
    /// Cube of side SmallestTesselation, recentred on the viewpoint for each check; only created in
    /// play mode.
    /// </summary>
    Bounds playerArea;
    float updateTimer;
    /// <summary>
    /// Work ready to run, kept highest priority first; each entry holds position, priority and
    /// action as First, Second and Third.
    /// </summary>
    List<Tuple<Vector3, float, Action>> UpdateQueue;
    Vector3 _prevLoc = new Vector3();
    float displayTimer = 0f;
    /// <summary>
    /// True while the asynchronous sort owns UpdateQueue; merging and running entries both wait
    /// until it clears.
    /// </summary>
    bool queueBusy = false;

    public static DrareriaOctree instance
    {
        get
        {
            // The scene is searched once and the result cached; when no component exists, the
            // search and warning repeat on every access and null is returned.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DrareriaOctree)) as DrareriaOctree;

                if (_instance == null)
                {
                    Debug.LogWarning("Something is trying to access DrareriaOctree but none can be found. Add an instance to your scene");
                }
            }
            return _instance;
        }
    }


    private void Start()
    {
        Debug.Log("Starting Drareria Octree");

            /// 
            /// Setting here due to interference with Drareria Touch Bindings
            ///
            Paging = false;
            EnableLOD = false;

        if (Application.isPlaying)
        {
            if (playerController == null)
            {
                // Paging was forced false just above, so only DynamicGeneration reaches this
                // fallback.
                if (DynamicGeneration || Paging)
                {
                    Debug.LogWarning("Player component of DrareriaTerrain must be linked for paging and dynamic generation to function!");
                    GameObject player = GameObject.FindGameObjectWithTag("Player");
                    if (player != null)
                    {
                        Debug.LogWarning("Using first game object with 'Player' tag.");
                        playerController = player.transform;
                    }
                    // Without a tagged object the main camera stands in as the player.
                    if (player == null)
                    {
                        playerController = Camera.main.transform;
                    }
                }
            }
            playerArea = new Bounds(Vector3.zero, Vector3.one * SmallestTesselation);
            // The queues exist only in play mode; in the editor QueueUpdate runs actions
            // immediately and never touches them.
            UpdateQueue = new List<Tuple<Vector3, float, Action>>();
        }
        if (Materials == null)
        {
            Debug.LogWarning("Material of Drareria Terrain must be linked, or your world will not be textured.");
        }

        BuildAssetList();
        LoadMyCubes();
        InitOctree();
    }

    /// <summary>
    /// Staging list filled by QueueUpdate; ProcessHoldingQueue drains it only when no sort is
    /// running, so posting never waits on the sort's lock.
    /// </summary>
    List<Tuple<Vector3, float, Action>> holdingQueue = new List<Tuple<Vector3, float, Action>>();

    /// <summary>
    /// Static OctreeBlock settings are copied before CreateChild so the blocks it makes use this
    /// component's values.
    /// </summary>
    public void InitOctree()
    {
        OctreeBlock.SmallestTesselation = SmallestTesselation;
        OctreeBlock.ShowParentBlocks = ShowParentBlocks;
        BuildLODMaterials();
        CreateChild();
    }

    public void BuildLODMaterials()
    {
        int numLODLevels = 1;
        // The starting size is the scale's length divided by √2. For a scale of (64,64,64):
        // √(12288·0.5) ≈ 78.4; with SmallestTesselation 8 the loop halves it to 39.2, 19.6, 9.8
        // and 4.9, giving 5 levels and leaving Size at 4.9.
        float Size = Mathf.Sqrt(transform.localScale.sqrMagnitude * 0.5f);
        while (Size > SmallestTesselation)
        {
            ++numLODLevels;
            Size *= 0.5f;
        }
        LODMaterials = new Material[numLODLevels];
        LODLevels = new float[numLODLevels];
        LODDistances = new float[numLODLevels];
        for (int ii = LODMaterials.Length - 1; ii >= 0; --ii)
        {
            // Level ii is 2^(ii-1)·Size: with Size 4.9, level 4 is 39.2 and level 1 is 4.9. Level
            // 0 gets 2.45, and its distance is computed from that before the level is reset to 0
            // below.
            LODLevels[ii] = Mathf.Pow(2, ii - 1) * Size;
            LODDistances[ii] = LODLevels[ii] * ActivationScale + ActivationOffset;
            if (ii == 0)
            {
                LODLevels[ii] = 0f;
            }
            // Materials are made only when the first base material exists; otherwise LODMaterials
            // keeps null entries.
            if (Materials != null && Materials.Length > 0 && Materials[0] != null)
            {
                LODMaterials[ii] = new Material(Materials[0]);
                // Each level's _CutOff is 80% of its own distance and its _MaxCutOff 110% of the
                // next level's, so neighbouring ranges overlap; level 0 uses a near-zero cut-off
                // and the top level sets no maximum.
                LODMaterials[ii].SetFloat("_CutOff", ii == 0 ? 0.000001f : LODDistances[ii]*0.8f);
                if (ii < LODMaterials.Length - 1)
                {
                    LODMaterials[ii].SetFloat("_MaxCutOff", LODDistances[ii + 1]*1.1f);
                }
            }
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // The viewpoint is two units below the main camera, so Camera.main must exist in play
        // mode.
        Vector3 sightLineEnd = Camera.main.transform.position + Vector3.down * 2;
        if (_prevLoc != sightLineEnd)
        {
            _prevLoc = sightLineEnd;
        }

        DisplayForLocation(_prevLoc);

        DoQueue();
    }

    public void LateUpdate()
    {
        if (treeRoot != null)
        {
            treeRoot.DoLateUpdate();
        }
    }

    /// <summary>
    /// Returns true only when CheckArea reports the area done or when no root can be made; a
    /// throttled frame, or a point CheckPoint rejects, returns false.
    /// </summary>
    public bool DisplayForLocation(Vector3 loc)
    {
        if (treeRoot == null)
        {
            CreateChild();
        }
        if (treeRoot == null)
        {
            return true;
        }

        bool isFinished = false;
        playerArea.center = loc;
        if (Application.isPlaying)
        {
            displayTimer -= Time.deltaTime;
            if (displayTimer < 0)
            {
                displayTimer = WorldUpdateTime * 0.25f;
                if (treeRoot.CheckPoint(playerArea.center))
                {
                    isFinished = treeRoot.CheckArea(playerArea);
                }
            }
        }
        else
        {
            // In the editor every call checks, with no throttle.
            if (treeRoot.CheckPoint(playerArea.center))
            {
                isFinished = treeRoot.CheckArea(playerArea);
            }
        }
        return isFinished;
    }

    /// <summary>
    /// Coroutine that keeps calling CheckArea on a 64-unit cube around the camera until it reports
    /// done; each retry resumes on a later frame, spreading the work over frames.
    /// </summary>
    IEnumerator InitializeWorld()
    {
        Bounds area = new Bounds(Camera.main.transform.position, Vector3.one * 64);
        while (!treeRoot.CheckArea(area))
        {
            yield return new WaitForSeconds(0.0001f);
        }
        Debug.Log("Done!");
    }

    private void CreateChild()
    {
        // An OctreeBlock already under this transform, including a serialized one, is reused, so
        // repeated calls never stack roots.
        treeRoot = this.transform.GetComponentInChildren<OctreeBlock>();
        if (treeRoot != null)
        {
            return;
        }
        if (Application.isPlaying)
        {
            treeRoot = OctreeBlock.CreateMe(transform, Vector3.one * 0.5f, Vector3.one * 2, null);
        }
        else
        {
            // In the editor the root gets GoEditorCallback, which starts it by hand.
            treeRoot = OctreeBlock.CreateMe(transform, Vector3.one * 0.5f, Vector3.one * 2, GoEditorCallback);
        }
        // The root's own scale is reset to one, whatever CreateMe set.
        treeRoot.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Higher priority runs first, and once a sort has happened equal priorities run nearest to the
    /// viewpoint first. Play mode only parks the entry; in the editor the action runs at once,
    /// inside this call.
    /// </summary>
    public void QueueUpdate(Vector3 position, float priority, Action forQueue)
    {
        if (Application.isPlaying)
        {
            lock (holdingQueue)
            {
                holdingQueue.Add(new Tuple<Vector3, float, Action>(position, priority, forQueue));
            }
        }
        else
        {
            forQueue();
        }
    }

    private void ProcessHoldingQueue()
    {
        // While the sort runs, new entries stay in holdingQueue rather than being inserted into a
        // list that is being reordered.
        if (queueBusy)
        {
            return;
        }
        lock (UpdateQueue)
        {
            lock (holdingQueue)
            {
                // Each entry goes before the first one with lower priority, which keeps the list
                // descending and puts equals after existing ones: priorities [5,3,1] plus 3 become
                // [5,3,3,1]. If none is lower, the loop ends with ii equal to Count and the entry
                // is appended.
                foreach (Tuple<Vector3, float, Action> entry in holdingQueue)
                {
                    int ii = 0;
                    for (; ii < UpdateQueue.Count; ++ii)
                    {
                        if (UpdateQueue[ii].Second < entry.Second)
                        {
                            UpdateQueue.Insert(ii, entry);
                            break;
                        }
                    }
                    if (ii == UpdateQueue.Count)
                    {
                        UpdateQueue.Add(entry);
                    }
                }
                holdingQueue.Clear();
            }
        }
    }

    private void DoQueue()
    {
        // The timer advances only while there is work, so idle time does not count toward the next
        // sort.
        if (holdingQueue.Count == 0 && UpdateQueue.Count == 0)
        {
            return;
        }
        updateTimer -= Time.deltaTime;
        if (updateTimer < 0 && !queueBusy)
        {
            updateTimer = WorldUpdateTime;
            queueBusy = true;
            // One copy of the position that Update rewrites each frame keeps the worker's comparer
            // consistent.
            Vector3 from = _prevLoc;
            Loom.RunAsync(() =>
            {
                lock (UpdateQueue)
                {
                    // Higher Second sorts first; for equal priorities, the smaller squared
                    // distance from the copied viewpoint sorts first.
                    UpdateQueue.Sort((Tuple<Vector3, float, Action> x, Tuple<Vector3, float, Action> y)
                        => { return x.Second == y.Second ? (x.First - from).sqrMagnitude.CompareTo((y.First - from).sqrMagnitude) : y.Second.CompareTo(x.Second); }
                    );
                }
                // Clearing the flag lets the next DoQueue merge and run entries again.
                queueBusy = false;
            });
        }
        // On a frame that starts a sort the flag is already set, so no entries run unless the sort
        // has already finished.
        if (!queueBusy)
        {
            ProcessHoldingQueue();
            float frameTime = Time.deltaTime;
            frameTime = frameTime > 0 ? frameTime : 1;
            // Per-frame budget is ceil(0.1/deltaTime) plus a quarter of
            // Loom.Current.maxThreadQueue. At deltaTime 0.016, 0.1/0.016 = 6.25 gives 7 plus that
            // quarter; a zero delta counts as one second and gives 1.
            int countMax = Mathf.CeilToInt(0.1f / frameTime) + Loom.Current.maxThreadQueue / 4;
            // The count is fixed before the loop and capped at the list size, and entries are
            // always taken from the front.
            for (int ii = 0, count = Math.Min(countMax, UpdateQueue.Count); ii < count; ++ii)
            {
                Tuple<Vector3, float, Action> entry;
                lock (UpdateQueue)
                {
                    entry = UpdateQueue[0];
                    UpdateQueue.RemoveAt(0);
                }
                // The action runs outside the lock, so the lock is held only while taking the
                // entry.
                entry.Third();
            }
        }
    }

    /// <summary>
    /// The parameters are ignored; every callback re-runs Awake on the root's VoxelBlock and Start
    /// on the root.
    /// </summary>
    private void GoEditorCallback(VoxelBlock vb, bool HasMesh)
    {
        if (treeRoot != null)
        {
            treeRoot.GetComponent<VoxelBlock>().Awake();
            treeRoot.Start();
        }
    }

    public override void PerformSculptAction(SculptParameters sp)
    {
        if (treeRoot == null)
        {
            return;
        }
        try
        {
            // The brush is a cube of side 2·radius around the point, so radius 3 covers 6 units,
            // and each touched block sculpts with the same parameters.
            List<OctreeBlock> blocks = treeRoot.TouchedBlocks(new Bounds(sp.point, Vector3.one * sp.radius * 2.0f));
            foreach (OctreeBlock ob in blocks)
            {
                ob.GetComponent<VoxelBlock>().DoSculpt(sp);
            }
        }
        catch (StillGeneratingBlocksException)
        {
            //Do Nothing (User Clicked too early)
        }
    }

}
