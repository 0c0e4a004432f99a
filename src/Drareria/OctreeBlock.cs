using UnityEngine;

using System.Collections.Generic;
using System;
using System.Globalization;

using Drareria;

namespace Drareria
{
	/// <summary>
	/// Thrown by TouchedBlocks when an intersecting block has not finished building its eight
	/// children; callers are expected to catch it and try again later.
	/// </summary>
	public class StillGeneratingBlocksException : Exception
	{
		public StillGeneratingBlocksException() {}
	}
}

[System.Serializable]
public class OctreeBlock : MonoBehaviour, VoxelBlockMessages 
{
	public static bool ShowParentBlocks = false;
	public static float SmallestTesselation = 8;

	public float activationDistance;
	public OctreeBlock parent;

	[SerializeField]
	private int childCount;
	[SerializeField]
	private int blockDone = 0;
	[SerializeField]
	private OctreeBlock[] childBlocks;
	[SerializeField]
	private Bounds myBounds;
	[SerializeField]
	private bool AmSmallest;
	private bool didContain = false;
	private bool didContainCenter = false;
	private Vector3 myLossyScale;

	private Renderer myRenderer;
	private MeshCollider myCollider;
	private VoxelBlock myVoxelBlock;

	public bool _colliderEnabled = false;
	private bool queuedCollider = false;

	private bool _visible = true;
	private bool queuedVisible = true;
	private bool queSetVisible = false;

	private Vector3 _playerPosition;

	/// <summary>
	/// Eight (x,y,z) triplets of 0 or 1, one per octant, read at index * 3; CreateChild passes them
	/// to CreateMe as the child id.
	/// </summary>
	private static int[] child_positions = {0,0,0, 1,0,0, 0,0,1,
				1,0,1,
				0,1,0,
				1,1,0,
				0,1,1,
				1,1,1
	};

	private void Awake ()
	{
		myRenderer = this.GetComponent<Renderer>(); // cache here for speed
		_visible = myRenderer.enabled;
		myCollider = this.GetComponent<MeshCollider>(); // should we cache this

		_colliderEnabled = myCollider.enabled;
		myVoxelBlock = this.GetComponent<VoxelBlock>();
		myVoxelBlock.RunTimePaging = false;
	}

	public void Start()
	{
		myLossyScale = transform.lossyScale; // cache lossy scale
		
		// Stored squared so CheckArea can compare it with sqrMagnitude. Example: scale (16,16,16)
		// has magnitude 27.7; with ActivationScale 2 this gives 55.4² ≈ 3072.
		activationDistance = Mathf.Pow((myLossyScale.magnitude * DrareriaOctree.instance.ActivationScale), 2);

		CalculateBounds();
		
		// For a uniform scale s this is about 1.22 * s. Example: s = 6 gives sqrt(54) ≈ 7.35,
		// which is at most 8, so the block is smallest; s = 8 gives 9.8, so it is not.
		AmSmallest = Mathf.Sqrt(myLossyScale.sqrMagnitude * 0.5f) <= SmallestTesselation; // magnitude is too slow

		if(!AmSmallest)
		{	// camera only collides with the smallest block 
		 	// to make sure it isnt in a solid place, so 
		 	// turn off the others collider
			gameObject.layer = 0; 
		}
	}

	private void CalculateBounds ()
	{
		myBounds = new Bounds(transform.position, myLossyScale);
	}

	public bool visible 
	{
		get { return _visible;}
		set 
		{
			// Disabling also disables the VoxelBlock and the collider; nothing happens when the
			// value does not change.
			if(_visible != value)
			{
				if (myRenderer == null)
				{
					myRenderer = this.GetComponent<Renderer>();
				}
				
				_visible = value;
				myRenderer.enabled = _visible;
				
				if (myVoxelBlock == null)
				{
					myVoxelBlock = this.GetComponent<VoxelBlock>();
				}
				myVoxelBlock.enabled = _visible;
				if (!_visible && EnableCollider)
				{
					EnableCollider = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Nothing is applied here, only queued for DoLateUpdate. Without recursion only direct
	/// children are queued. Hiding also queues the collider off.
	/// </summary>
	public void SetVisible (bool v, bool recursive = false)
	{
		if(childCount > 0)
		{
			// Pass the call to my sub-blocks
			foreach(OctreeBlock ob in childBlocks)
			{
				if(ob != null)
				{
					if(recursive)
					{ 
						ob.SetVisible(v, recursive);
					}
					else
					{
						ob.queuedVisible = v;
					}
				}
			}
		}
		
		queuedVisible = v;
		if(!v)
		{
			queuedCollider = v;
		}
	}

	/// <summary>
	/// Walks from the root down. A block queues hidden only once all eight children are done, and
	/// shown only while they are not, so a parent never vanishes before its children have meshes.
	/// </summary>
	public void SetVisibleUpwards (bool v)
	{
		if (parent != null)
		{
			parent.SetVisibleUpwards( v );
		}
		
		if((!v && blockDone >= 8) || (v && blockDone < 8))
		{
			queuedVisible = v;
		}
	}
	
	public bool EnableCollider
	{
		get 
		{
			return _colliderEnabled;
		}
		set 
		{
			if(value != _colliderEnabled)
			{
				
				_colliderEnabled = value;
				
				if(myCollider == null) 
				{
					myCollider = this.GetComponent<MeshCollider>();
				}

				if(value) 
				{
					if (myCollider.sharedMesh == null) 
					{
						myCollider.sharedMesh = this.GetComponent<MeshFilter>().sharedMesh;
					}
					myCollider.enabled = _colliderEnabled;
				}
				else 
				{
					try
					{
						myCollider.enabled = false;
					}
					// we may get an exception here, so this prevents it
					catch(NullReferenceException){}
				}
			}
		}
	}

	/// <summary>
	/// Applies queued state depth-first; each block applies its own state after its children.
	/// </summary>
	public void DoLateUpdate ()
	{
		// Set when the block leaves the activation area. The whole subtree is hidden, then this
		// block's own queued state is restored, so it shows in place of its descendants.
		if(queSetVisible)
		{
			bool vis = queuedVisible;
			bool colliderQueued = queuedCollider;
			
			SetVisible(false, true);
			queSetVisible = false;
			
			queuedVisible = vis;
			queuedCollider = colliderQueued;
		}
		
		foreach(OctreeBlock bl in childBlocks)
		{
			if(bl != null)
				bl.DoLateUpdate();
		}
		
		visible = queuedVisible;
		EnableCollider = queuedCollider;
	}

	/// <summary>
	/// Returns true when this branch needs no more work: smallest, fully subdivided, or out of
	/// range. Blocks that contained the player point in CheckPoint count as in range at any
	/// distance.
	/// </summary>
	public bool CheckArea (Bounds area)
	{
		if(didContainCenter || (area.center - transform.position).sqrMagnitude < activationDistance)
		{
			// I or my parent contained the center, so I now contain the center
			didContain = true;
			queSetVisible = false;
			
			if(AmSmallest)                      
			{
				if (Application.isPlaying) queuedCollider = true;
				queuedVisible = true;
				return true;
			}
			else
			{
				if(childCount < 8)
				{	// this hasn't been divided yet, create children nodes
					if (Application.isPlaying) queuedCollider = true;
					queuedVisible = true;
					CreateChildren();
				}
				
				int didntContain = 8; 
				// count how many children returned "didn't contain center"
					
				for ( int childBlock = 0; childBlock < 8; childBlock++)
				{
					// is there a child in this spot?
					if (childBlocks[childBlock] != null)
					{
						// ask the child to do the same thing, and it'll check its children and so on
						if (childBlocks[childBlock].CheckArea( area ))
						{
							didntContain--;
						}
					} 
				}
				
				if(blockDone >= 8)
				{	// this block has been subdivided
					queuedCollider = false;
					queuedVisible = ShowParentBlocks; // should I be visible (this is a static field of
										  // setting, perhaps for debugging)
				}
				
				// Until all eight children report done, this block stays visible and reports
				// unfinished.
				return (blockDone >= 8);
			}
		}
		else
		{
			// this block didn't contain the center
			if(didContain)
			{
				// Only on the change from inside to outside, so the subtree is hidden once rather
				// than every frame.
				queSetVisible = true;
			}
			
			didContain = false;
			didContainCenter = false;
			queuedCollider = false;
			queuedVisible = true;

			return true; // we don't want to have to climb to the children blocks
		}
	}
	
	public bool CheckPoint (Vector3 center)
	{
		// Kept for CreateChild's build priority.
		_playerPosition = center;
		if(myBounds.Contains(center))
		{
			// I or my parent contained the center, so I now contain the center
			queSetVisible = false;
			didContainCenter = true;
			
			if(AmSmallest)
			{
				if (Application.isPlaying) queuedCollider = true;
				queuedVisible = true;
				return true;
			}
			else
			{
				if(childCount < 8)
				{
					// this hasn't been divided yet, create children nodes
					if (Application.isPlaying) queuedCollider = true;
					CreateChildren();
				}
				
				int didntContain = 8; 
				// count how many children returned "didn't contain center"
			
				for ( int childBlock = 0; childBlock < 8; childBlock++)
				{
					// is there a child in this spot?
					if (childBlocks[childBlock] != null)
					{
						// ask the child to do the same thing, and it'll check its children and so on
						if (childBlocks[childBlock].CheckPoint( center ))
						{
							didntContain--;
						}
					}
				}
				
				// if all my children returned "didn't contain center",
				// I am the last node in the chain containing this point!
				return (didntContain == 0);
			}
		}
		else
		{
			// this block didn't contain the center
			didContainCenter = false;
			return true; // we don't want to have to climb to the children blocks
		}
	}

	private void CreateChildren ()
	{
		// The array is reset only when it is missing or the wrong size, so repeated calls keep
		// slots that are already filled.
		if (childBlocks == null || childBlocks.Length != 8)
		{
			childBlocks = new OctreeBlock[8];
			childCount = 0;
			blockDone = 0;
		}

		for( int childno = 0; childno < transform.childCount; childno++ )
		{
			OctreeBlock ob = transform.GetChild( childno ).GetComponent<OctreeBlock>();
			if ( ob != null)
			{		
				// CreateMe puts a child a quarter of this block off its centre on each axis (its
				// name holds its world position). A negative coordinate maps to 0, otherwise 1. If
				// two children map to the same octant, only the first is kept.
				Vector3 id = ob.transform.localPosition;
				
				int sx = (id.x < 0)?0:1;
				int sy = (id.y < 0)?0:1;
				int sz = (id.z < 0)?0:1;
				
				for( int idx = 0; idx < 8; idx++)
				{
					// check if this child is any of the 8 block possibilities
					if ((sx == child_positions[idx * 3])
					     && (sy == child_positions[idx * 3 + 1]) 
					     && (sz == child_positions[idx * 3 + 2]) 
					     && (childBlocks[ idx ] == null))
					{
						childBlocks[idx] = ob;
						childCount ++;
					}
				}
			}
		}

		// create children for all remaining children that don't exist
		for ( int i = 0; i < 8; i++)
		{
			if (childBlocks[i] == null)
			{
				// Counted when queued, not when built, so childCount reaches 8 at once; blockDone
				// tracks completion.
				childCount ++;
				CreateChild( i );
			}
		}
	}
		
	public static OctreeBlock CreateMe ( Transform parent, Vector3 id)
	{
		return CreateMe( parent, id, Vector3.one, null );
	}
	
	public static OctreeBlock CreateMe ( Transform parent, Vector3 id, VoxelBlock.GoCallback gc )
	{
		return CreateMe( parent, id, Vector3.one, gc );
	}
	
	public static OctreeBlock CreateMe ( Transform parent, Vector3 id, Vector3 scale, VoxelBlock.GoCallback gc = null)
	{
		GameObject block = GameObject.Instantiate( DrareriaOctree.instance.blockPrefab ) as GameObject;
		block.transform.parent = parent;
		// Example: id (1,0,1) gives local position (0.25,-0.25,0.25) at half the parent's scale.
		block.transform.localScale = scale * 0.5f;
		block.transform.localPosition = id * 0.5f - Vector3.one * 0.25f;
		
		// If we call sharedMesh = null, Unity sets it to a new MeshCollider 
		// and we won't get __any chance__ to set it back to what it was before
		((MeshCollider)block.GetComponent<Collider>()).sharedMesh = null;
		// Format must stay parseable by SavableTerrain.GetVector3: a point for decimals, whatever
		// the system's culture.
		block.name = "(" + block.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + block.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," +
			block.transform.position.z.ToString(CultureInfo.InvariantCulture) + ")";
		
		block.tag = "Sculptable";
		block.layer = 8;
		OctreeBlock newBlock = block.GetComponent<OctreeBlock>();
		newBlock.enabled = true;
		newBlock.parent = parent.GetComponent<OctreeBlock>();
		
		newBlock.InitBlock(gc);

		return newBlock;
	}
	
	public void InitBlock(VoxelBlock.GoCallback gc = null)
	{	
		// Get a reference to the cell's myVoxelBlock and myRenderer for quick access
		
		EnableCollider = false;
		var block = this.GetComponent<VoxelBlock>();

		DrareriaOctree.instance.SetVoxelBlockParams(block);

		block.CAN_MAKE_ASSETS = false;

		int cellSize = DrareriaOctree.instance.CellSize;
		StartCoroutine(
			block.Go(DrareriaOctree.instance.Materials, 
			         DrareriaOctree.instance.DensityProvider.GetDensityValueDelegate, 
			         new Triplet(cellSize, cellSize, cellSize),
			         DrareriaOctree.instance.GutterSize, 
			         Color.white, 
			         gc, 
			         DrareriaOctree.instance.DynamicGeneration,
			         (myLossyScale.x > SmallestTesselation)
			)); 

		// Starts at 1 and picks the first level whose threshold is at least the scale magnitude,
		// using material level - 1. If none matches, the materials that Go set at once stay. Shadows
		// are turned off from level 3 onward.
		for(int level = 1; level < DrareriaOctree.instance.LODLevels.Length; level++)
		{
			if(transform.lossyScale.magnitude <= DrareriaOctree.instance.LODLevels[level])
			{
				Renderer r = this.GetComponent<Renderer>();
				r.material = DrareriaOctree.instance.LODMaterials[level - 1];
				if(level > 2)
				{
					r.receiveShadows = false;
				}
				break;
			}
		}
	}

	private void CreateChild (int index)
	{
		// Blocks holding the player get the highest priority; others get 8,000,000 divided by the
		// squared distance. Example: 100 units away gives 800.
		DrareriaOctree.instance.QueueUpdate (transform.position, didContainCenter ? float.MaxValue : (8000.0f * 1000.0f)/(_playerPosition - transform.position).sqrMagnitude,
		    new System.Action(() => 
		    {
				OctreeBlock ob = CreateMe( transform, new Vector3( child_positions[index * 3], child_positions[index * 3 + 1], child_positions[index * 3 + 2]), new VoxelBlock.GoCallback(BlockDoneCallback));
				// The slot stays null until the queue runs this action; the loops skip null slots.
				childBlocks[index] = ob;
            })
		);
	}


	private void BlockDoneCallback(VoxelBlock vb, bool HasMesh)
	{
		// Counts finished children whether or not they produced a mesh; reaching 8 marks this
		// block as subdivided.
		blockDone ++;
	}

	
	public void NotifyChildDeath (VoxelBlockMessagesData data)
	{
		Vector3 positionToDestroy = -Vector3.one;

		// With no custom data the target stays (-1,-1,-1). Unity's Vector3 equality is
		// approximate.
		if (data.custom_data != string.Empty)
		{
			positionToDestroy = SavableTerrain.GetVector3(data.custom_data);
		}
		
		if (childBlocks == null)
		{
			return;
		}
		
		for (int i = 0; i < childBlocks.Length; i++)
		{
			if (childBlocks[i] != null && childBlocks[i].transform.position == positionToDestroy)
			{
				childBlocks[i] = null;
				break;
			}
		}
	}
	
	public void PerformSculptAction (SculptParameters sp)
	{
		// DontRequireReceiver keeps a parent without a handler from raising an error.
		transform.parent.SendMessage("PerformSculptAction", sp, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Lists this block before its descendants, all levels included.
	/// </summary>
	public List<OctreeBlock> TouchedBlocks (Bounds area)
	{
		List<OctreeBlock> touched = new List<OctreeBlock>();

		if (!myBounds.Intersects(area))
		{
			// Key thing here is that since we don't intersect, none of our children are included in the list
			return touched;
		}
		else
		{
			// If we aren't smallest, make sure we have our children
			if (blockDone < 8 && !AmSmallest)
			{
				// Starts building the missing children before throwing, so a later call can
				// succeed; children already queued are not queued again.
				if (childCount < 8)
				{
					CreateChildren();
				}
				throw new StillGeneratingBlocksException();
			}
			
			touched.Add(this);
			foreach(OctreeBlock bl in childBlocks)
			{
				if(bl != null)
				{
					touched.AddRange(bl.TouchedBlocks(area));
				}
			}
		}
		
		return touched;
	}
}
