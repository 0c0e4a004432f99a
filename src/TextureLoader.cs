/*
 * Stacks textures as slices of a byte volume, taking one channel or the brightest RGB value per
 * pixel, and turns samples of it into densities. Start fills the volume and clears NEED_TO_RELOAD.
 * While the flag is set, GetDensityValueDelegate calls Start itself on the main thread; elsewhere
 * it samples whatever volume exists.
 */
using UnityEngine;
using Drareria;


public class TextureLoader : DensityInterface {

	public bool Invert = false;
	public enum Channel {Red, Green, Blue, Alpha, All}
	public string AssetPath;
	private byte[] voxelData;
	[SerializeField]
	private Triplet dimensions;
	public Channel myChannel;
	
	[Range (0.0f, 1.0f)]
	public float SurfaceThresholdOffset = 0.5f;
	public Vector3 Scale = Vector3.one * 512;
	public Texture2D[] images = new Texture2D[1];
	
	/// <summary>
	/// Setting it true makes the next main-thread density query rebuild the volume.
	/// </summary>
	public bool NEED_TO_RELOAD = true;
	
	// Use this for initialization
	public void Start () {


		ProcessTextures(images);
		NEED_TO_RELOAD = false;
	}
	
	public void LoadAllImages ()
	{
		if (images == null || images.Length < 1) {
			return;
		}
	}
	
	private void ProcessTextures (Texture2D[] textures)
	{
		
		if (textures.Length < 1) {
			return;
		}
		
		int numImages = textures.Length;
		
		Texture2D baseImage = textures [0];
		int dataCount = baseImage.width * baseImage.height;
		dataCount *= numImages;
		
		// The first texture fixes the dimensions as (slices, width, height); slice i starts at
		// i·width·height.
		dimensions = new Triplet (numImages, baseImage.width, baseImage.height);
		
		voxelData = new byte[dataCount];
		
		
		
		int j = 0;
		for (int imageIndex = 0; imageIndex < numImages; imageIndex ++) {
			
			baseImage = textures [imageIndex];
			Color32[] colors = baseImage.GetPixels32 ();
			for (int h = 0; h < colors.Length; h++) {
				float voxel = 0;
				switch (myChannel) {
				case Channel.Red:
					voxel = colors [h].r;
					break;
				case Channel.Green:
					voxel = colors [h].g;
					break;
				case Channel.Blue:
					voxel = colors [h].b;
					break;
				case Channel.Alpha:
					voxel = colors [h].a;
					break;
				case Channel.All:
					// Alpha is ignored in this mode.
					voxel = Mathf.Max(new float[]{colors [h].r, colors [h].g, colors [h].b});
					break;
				}
				voxelData [j++] = (byte)voxel;
			}
		}
	}

	public override float GetDensityValueDelegate (UnityEngine.Vector3 location)
	{
		if (NEED_TO_RELOAD && Loom.IsMainThread) {
            Start();
        }
            if (voxelData == null) {
            // Returns −1 while no volume has been built.
            return -1;
            } else {
            // With Scale 512 and a 256-pixel width, location.y is doubled before sampling.
            location.x *= Scale.x / dimensions.x;
            location.y *= Scale.y / dimensions.y;
            location.z *= Scale.z / dimensions.z;
                // x and y swap to match the (slices, width, height) order. With offset 0.5 the
                // surface lies where the byte value is 64, since 64/128−0.5 is 0; Invert flips the
                // sign.
                return ((Drareria.TrilinearSample.SampleClipped (ref voxelData, dimensions, new Vector3 (location.y, location.x, location.z), 0)) / 128f - SurfaceThresholdOffset)*(Invert ? -1 : 1);
        }
	}

}
