/*
 * Computes a density value for any world position by combining a base shape (flat ground, a planet
 * sphere, a sine lattice of rocks, or nothing), a painted texture, domain warping and several
 * octaves of 3D noise. The component is reached through the static instance property, which finds
 * or creates it. Start and OnEnable cache the painting into paintData and call PreGenerate, which
 * builds the three Noise3D fields, the per-octave frequencies and strengths, the octave split and
 * the warp rotation. CalculateDensityForVoxel reads all of that state, so PreGenerate has to run
 * again after anything that nulls the noise fields.
 */
using UnityEngine;
using System.Collections;
using Drareria;
using LibNoise.Unity;
using LibNoise.Unity.Generator;

[ExecuteInEditMode]
public class DrareriaDensity : DensityInterface
{

	/// <summary>
	/// Chooses the base term in CalculateDensityForVoxel; Planet also switches the painting lookup
	/// to a spherical mapping.
	/// </summary>
	public DensityFunction Shape;
	/// <summary>
	/// CalculateNoiseFrequencies reallocates noiseFreqs and noiseStrengths to this length, so the
	/// initial noiseStrengths values are replaced by samples of noiseCurve.
	/// </summary>
	public int noiseOctaves = 9;
	[SerializeField]
	public float[] noiseStrengths = new float[] { 20f, 10f, 5f, 2.5f, 1.25f, 0.625f, 0.3125f, 0.15625f, 0.078125f };
	/// <summary>
	/// Sampled at each octave index to give that octave's amplitude; with these keys octave 0 gets
	/// 40 and each later one half the previous.
	/// </summary>
	public AnimationCurve noiseCurve = new AnimationCurve (new Keyframe (0, 40), new Keyframe (1, 20), new Keyframe (2, 10), new Keyframe (3, 5), new Keyframe (4, 2.5f), new Keyframe (5, 1.25f), new Keyframe (6, 0.625f), new Keyframe (7, 0.3125f), new Keyframe (8, 0.1562f), new Keyframe (8, 0.0781f));
	/// <summary>
	/// Set it through WorldPainting so that paintData and paintDimensions stay in step with it.
	/// </summary>
	[SerializeField]
	protected Texture2D worldPainting;
	/// <summary>
	/// Row-major pixel cache indexed by GetElementBilinear; red feeds height, green scales the high
	/// octaves and blue scales the warp.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private	Color[] paintData;
	[SerializeField]
	[HideInInspector]
	private Vector2 paintDimensions;
	/// <summary>
	/// If any of the three is null, PreGenerate rebuilds all three.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected Noise3D noise, noise2, noise3;
	/// <summary>
	/// Rotation applied to positions for the low octaves; identity means a rotation has not been
	/// chosen yet.
	/// </summary>
	[SerializeField]
	protected Quaternion rot;
	[SerializeField]
	protected float[] noiseFreqs;
	[SerializeField]
	private
	int _randomSeed;
	/// <summary>
	/// Its reciprocal becomes the first octave's frequency: 300 gives about 0.00333.
	/// </summary>
	[SerializeField]
	private float _lowestOctaveScale = 300;
	[SerializeField]
	protected LibNoise.Unity.Generator.Perlin myPerlin;
	[SerializeField]
	private bool usePerlin = false;
	private static DrareriaDensity _instance = null;
	public float WarpStrength = 8f;
	public float WarpRate = 0.1f;
	public float WarpAngle = 85f;
	public float PaintingSampleRate = 1f;
	public float HeightMapHeight = 64f;
	public bool UseHeightMap = false;
	public float SeaLevel = 0f;
	public float PlanetRadius = 256f;
	[SerializeField]
	private int  _noiseSize = 32;
	public float PerlinLacunarity = 2;
	public float PerlinPersistance = .1f;
			
	/// <summary>
	/// Octave bounds set by InitWorkingVariables: with 9 octaves, 9*0.33=2.97 rounds to 3, so
	/// lowFreqs is 3 and highFreqs is 6.
	/// </summary>
	private int lowFreqs, highFreqs;
	private static bool _initialized = false;


	public DrareriaDensity ()
	{
		noiseSize = 32;
	}

	/// <summary>
	/// Leaves only the field initializers; the component is meant to be obtained through instance.
	/// </summary>
	public DrareriaDensity (int _size)
	{
		Debug.LogError ("DrareriaDensity should now be accessed through the 'instance' singleton. Instantiating your own will lead to errors!");
	}

	/// <summary>
	/// The getter returns the value whose reciprocal is the lowest octave's frequency. Zero is
	/// ignored, since its reciprocal would be infinite.
	/// </summary>
	public float LowestOctaveFrequency {
		get {
			return this._lowestOctaveScale;
		}
		set {
				if (value != 0) {
					this._lowestOctaveScale = value;
					// CalculateNoiseFrequencies samples noise, so the noise fields have to exist
					// first.
					if (noise == null) {
						PreGenerate ();
					} 
					CalculateNoiseFrequencies ();
				} 
		}
	}

	/// <summary>
	/// A texture refreshes the cache. Null clears it, so density then uses white as the painted
	/// colour.
	/// </summary>
	public Texture2D WorldPainting {
		get {
			return worldPainting;
		}
		set {
			if(value != null)
				{
			worldPainting = value;
			UpdatePaintData();
			} else {
				worldPainting = value;
				paintData = null;
				paintDimensions = Vector2.zero;
			}
		}
	}

	/// <summary>
	/// Returns without change when no painting is assigned, so any earlier cache survives.
	/// </summary>
	public void UpdatePaintData ()
	{
		if (worldPainting == null) {
			return;
		}
		// GetPixels throws UnityException on a non-readable texture; it is logged, not rethrown,
		// and paintData keeps its previous contents and dimensions.
		try {
		paintData = worldPainting.GetPixels ();
		paintDimensions = new Vector2 (worldPainting.width, worldPainting.height);
		}
		catch (UnityEngine.UnityException e)
		{
			Debug.LogError("The supplied texture is not readable. " 
			                      + "You can make the texture readable " 
			                     + "in the Texture Import Settings.\n"+e.Message);
		}

	}

	
	/// <summary>
	/// Changing the size drops all three noise fields so the next PreGenerate rebuilds them at the
	/// new size; setting the same value keeps them.
	/// </summary>
	public int noiseSize {
		get {
			return _noiseSize;
		}
		set {
				if (value != _noiseSize) {
					noise = null;
					noise2 = null;
					noise3 = null;
					this._noiseSize = value;
				}
						
		}
	}


	/// <summary>
	/// Enabling creates the generator only once, from the current frequency, lacunarity,
	/// persistence, octave count and Unity's global Random.seed. Later changes to those fields do
	/// not reach an existing generator.
	/// </summary>
	public bool UsePerlin {
		
		get {
			return usePerlin;
		}
		
		set {
			usePerlin = value;
			if (usePerlin && myPerlin == null) {
				
				myPerlin = new LibNoise.Unity.Generator.Perlin (
		                                             1f / LowestOctaveFrequency,
		                                             PerlinLacunarity,
		                                             PerlinPersistance,
		                                             noiseOctaves,
		                                             Random.seed, LibNoise.Unity.QualityMode.Medium);
			
			}

		}
	}

	/// <summary>
	/// A new seed drops the noise fields so that PreGenerate reseeds Noise3D with it.
	/// </summary>
	public int RandomSeed {
		get {
			return this._randomSeed;
		}
		set {
			if (value != this._randomSeed) {
				ClearNoise ();
				this._randomSeed = value;
			}
		}
	}
	
	/// <summary>
	/// The scene is searched on first access, and again on the main thread whenever the cached
	/// component is gone. Off the main thread, after the first access, the getter returns whatever
	/// is cached, even null.
	/// </summary>
	public static DrareriaDensity instance {

		get {

			if((!_initialized) || (Loom.IsMainThread && _instance==null))
			{
					_instance = FindObjectOfType(typeof(DrareriaDensity)) as DrareriaDensity;
					if(_instance == null)
					{
						GameObject terrainObject = null;
						// The component joins an existing DrareriaTerrain's GameObject, else a new
						// one.
						DrareriaTerrain existingTerrain = FindObjectOfType(typeof(DrareriaTerrain)) as DrareriaTerrain;
						if(existingTerrain != null)
						{
							terrainObject = existingTerrain.gameObject;
							
							
						} else {
							terrainObject = new GameObject("[DrareriaDensity]");
						}
						_instance = terrainObject.AddComponent<DrareriaDensity>();
						// Outside play mode, Awake is called here directly, giving rot and
						// noiseCurve their defaults.
						if(!Application.isPlaying)
						{
						_instance.Awake();
						}
				}
				_initialized = true;
			}
			return _instance;
				
		}

	}
		

    private void Awake ()
    {

		// A rotation never set (all zero) becomes identity, which makes PreGenerate pick a fresh
		// warp rotation.
		if(rot.Equals(new Quaternion()))
		{
				rot = Quaternion.identity;
		}
		
		// Restores the default halving curve if the serialized one is null.
		if(noiseCurve == null)
		{
		noiseCurve = new AnimationCurve (new Keyframe (0, 40), new Keyframe (1, 20), new Keyframe (2, 10), new Keyframe (3, 5), new Keyframe (4, 2.5f), new Keyframe (5, 1.25f), new Keyframe (6, 0.625f), new Keyframe (7, 0.3125f), new Keyframe (8, 0.1562f), new Keyframe (8, 0.0781f));
		}

    }

    /// <summary>
    /// Nulling noise forces PreGenerate to rebuild all three fields. OnEnable calls this too, so
    /// each enable regenerates.
    /// </summary>
    void Start ()
    {

			UpdatePaintData ();
			noise = null;
			PreGenerate ();

    }

    private void OnEnable ()
    {
			Start ();
    }

    /// <summary>
    /// Needs noise to exist, because the frequency jitter samples it.
    /// </summary>
    private void TriggerPropertyUpdates ()
    {



			CalculateNoiseFrequencies ();
    }

	public override float GetDensityValueDelegate (Vector3 location)
	{
			return CalculateDensityForVoxel (location);

	}

    public void PreGenerate ()
    {
			// Reassigning through the setter creates the Perlin generator if Perlin is enabled and
			// no generator exists yet.
			UsePerlin = UsePerlin;
			if (noise == null || noise2 == null || noise3 == null) {

					// Size and seed are static on Noise3D, so they are set before clear and the
					// three NewNoise3D calls. Only x is compared, because the size is always set
					// here as a cube.
					if (Noise3D.NoiseSize.x != noiseSize) {
							Noise3D.NoiseSize = Drareria.Triplet.one * noiseSize;
					}

					Noise3D.RandomSeed = RandomSeed;

					Noise3D.clear ();

					noise = Noise3D.NewNoise3D ();
					noise2 = Noise3D.NewNoise3D ();
					noise3 = Noise3D.NewNoise3D ();
						

			}


			// Order matters: the frequencies sample noise, and InitWorkingVariables uses the
			// length of noiseFreqs.
			CalculateNoiseFrequencies ();
			InitWorkingVariables ();


			// The axis comes from the three fields sampled at (1,0,0). An already chosen rot is
			// kept, so the warp stays fixed across calls.
			if (rot == Quaternion.identity) {
					rot = Quaternion.AngleAxis (WarpAngle, (new Vector3 (
		noise.SampleNoise (1, 0, 0),
		noise2.SampleNoise (1, 0, 0),
		noise3.SampleNoise (1, 0, 0))).normalized);
			}
    }

    /// <summary>
    /// Density evaluation dereferences these fields, so PreGenerate has to follow before the next
    /// density query.
    /// </summary>
    public void ClearNoise ()
    {
			noise = null;
			noise2 = null;
			noise3 = null;
    }


	#region Density Functions
	public enum DensityFunction
	{
		Flat,
		Caves,
		Rocks,
		Planet
	}
	#endregion

    #region noise calculations

    /// <summary>
    /// Octave i gets frequency f0*2^i times (1 + 0.05*sample at (0,0,i)). With a scale of 300, f0
    /// is about 0.00333 and octave 3 is about 0.0267 times that factor.
    /// </summary>
    void CalculateNoiseFrequencies ()
    {
			noiseFreqs = new float[noiseOctaves];
			noiseStrengths = new float[noiseOctaves];
			// With zero octaves both arrays stay empty and no noise is sampled.
			if (noiseStrengths.Length > 0) {
					noiseFreqs [0] = 1 / LowestOctaveFrequency;
					for (int i = 1; i < noiseFreqs.Length; i++) {
							float mod = 1f + noise.SampleNoise (0, 0, i) * 0.05f;
							noiseFreqs [i] = (noiseFreqs [0]) * (Mathf.Pow (2, i)) * mod;
					}
					for (int i = 0; i < noiseStrengths.Length; i++) {
							noiseStrengths [i] = noiseCurve.Evaluate (i);
					}
			}

    }

	#endregion

	#region frame calcs
	/// <summary>
	/// Splits the octaves into thirds by rounding: octaves below lowFreqs, octaves from highFreqs
	/// up, and the middle ones.
	/// </summary>
	void InitWorkingVariables () 
	{
			lowFreqs = Mathf.RoundToInt (noiseFreqs.Length * 0.33f);
		highFreqs = noiseFreqs.Length - Mathf.RoundToInt (noiseFreqs.Length * 0.33f);

	}


	public float CalculateDensityForVoxel (Vector3 pos)
	{
		
		float density = 0;
		// White when nothing is cached: blue and green apply at full strength, and red 1 leaves y
		// unstretched.
		Color myColor = Color.white;
			if (paintData != null && paintData.Length > 0) {
			
					// U is the angle around the y axis mapped to 0..1 by (a+π)/(2π), and V is
					// height; both ping-pong within 0..0.98 and are then scaled to pixels. For
					// example, x=0 and z=1 give U 0.5.
					if (Shape == DensityFunction.Planet) {
							myColor = GetElementBilinear (paintData, paintDimensions,
			                                      Mathf.PingPong (0.5f * (Mathf.Atan2 ((pos.x) * PaintingSampleRate,
			                                                                    (pos.z) * PaintingSampleRate) + Mathf.PI) / Mathf.PI, .98f) * paintDimensions.x,
			                                      Mathf.PingPong ((pos.y) * PaintingSampleRate, .98f) * paintDimensions.y);
					} else {
							// x and a flipped z are mirrored at the texture edges by PingPong, so
							// any position lands inside the pixel range.
							myColor = GetElementBilinear (paintData, paintDimensions,
			                                      Mathf.PingPong ((pos.x) * PaintingSampleRate, paintDimensions.x - 1),
			                                      Mathf.PingPong (paintDimensions.y - (pos.z) * PaintingSampleRate, paintDimensions.y - 1));
					}
			}

			// With WarpRate 0.1, the warp varies ten times more slowly than pos does.
			Vector3 framePos = pos * WarpRate;
			Vector3 warp = Vector3.zero;
			if (WarpStrength > 0) {
					// Each axis mixes two fields at slightly different rates, weighted 0.64 and
					// 0.32, scaled by blue and then by WarpStrength.
					warp = myColor.b * (new Vector3 (
		noise3.TrilinearSample (framePos * .98f) * 0.64f + noise2.TrilinearSample (framePos * .99f) * 0.32f,
		noise.TrilinearSample (framePos * 1.01f) * 0.64f + noise3.TrilinearSample (framePos * 1.03f) * 0.32f,
		noise2.TrilinearSample (framePos * 0.97f) * 0.64f + noise.TrilinearSample (framePos * 0.96f) * 0.32f));
					pos += warp * WarpStrength;
			
			}
			// Caves adds no base term, so the noise decides alone. Rocks ranges from −8 up to 4
			// (1·12−8) where all three sines are positive. Planet is positive inside PlanetRadius,
			// Flat below SeaLevel.
			switch (Shape) {
			case DensityFunction.Caves:
					density = 0;
					break;
			case DensityFunction.Rocks:
					Vector3 radians = pos * Mathf.PI;
					density = Mathf.Clamp01 (Mathf.Sin (radians.x)) *
			Mathf.Clamp01 (Mathf.Sin (radians.y)) *
			Mathf.Clamp01 (Mathf.Sin (radians.z)) * 12 - 8;
					break;
			case DensityFunction.Planet:	
					density = PlanetRadius - pos.magnitude;

					break;
			default:
					density = SeaLevel - pos.y;
					break;
			}


			// This comes after the base term, so the y stretch only changes the noise lookups: red
			// 0 multiplies y by 3.5.
			if (UseHeightMap) {
					density += myColor.r * HeightMapHeight;
			} else {
					pos.y *= (1 + (1f - myColor.r) * 2.5f);
			}


			// Only the first octave's strength scales the result here, since the generator was
			// built with its own octave count.
			if (UsePerlin) {
					density += (float)(myPerlin.GetValue (pos.x, pos.y, pos.z) * noiseStrengths [0]) - noiseStrengths [0] * 0.5f;
			} else {
					// Split by InitWorkingVariables: the low octaves are warped by rot, and green
					// scales the high ones.
					for (int i = 0; i < noiseStrengths.Length; i++) {
							if (i < lowFreqs) {
									density += noise2.TrilinearSample (rot * pos * noiseFreqs [i]) * noiseStrengths [i];
							} else if (i >= highFreqs) {
									density += noise3.TrilinearSample (
			pos * noiseFreqs [i]) * noiseStrengths [i] * myColor.g;
							} else {
									density += noise.TrilinearSample (
			pos * noiseFreqs [i]) * noiseStrengths [i];
							}
					}
			}


			return density;
		
	}
	#endregion
	#region Bilinear
	/// <summary>
	/// Blends the four pixels around fractional (x, y) in a row-major width×height array. For
	/// example, x=2.25 blends columns 2 and 3 with weights 0.75 and 0.25.
	/// </summary>
	public static UnityEngine.Color GetElementBilinear(UnityEngine.Color[] source, UnityEngine.Vector2 sourceDim, float x, float y)
	{
				// Zero dimensions return black before any indexing.
				if (sourceDim == UnityEngine.Vector2.zero) {
						return UnityEngine.Color.black;
				}


				int x_low = Mathf.FloorToInt (Mathf.Clamp (x, 0, (int)sourceDim.x - 1));
				int x_high = System.Math.Min (x_low + 1, (int)sourceDim.x - 1);
				float xWeight = x - x_low;

				int y_low = Mathf.FloorToInt (Mathf.Clamp (y, 0, (int)sourceDim.y - 1));
				int y_high = System.Math.Min (y_low + 1, (int)sourceDim.y - 1);
				float yWeight = y - y_low;

				UnityEngine.Color left_low, right_low, left_high, right_high;
				left_low = source [y_low * (int)sourceDim.x + x_low];
				right_low = source [y_low * (int)sourceDim.x + x_high];
				left_high = source [y_high * (int)sourceDim.x + x_low];
				right_high = source [y_high * (int)sourceDim.x + x_high];



				float leftMix = 1 - xWeight;
				float lowMix = 1 - yWeight;
				return ((left_low * leftMix + right_low * xWeight) * lowMix + (left_high * leftMix + right_high * xWeight) * yWeight);

	}
	#endregion

	#region Subarray Helper
	/// <summary>
	/// Copies up to inSize elements per axis from the offsets, shortened at the source's end:
	/// length 10, offset 8 and inSize 4 give 2. The y and z lengths come from data[0] and
	/// data[0][0].
	/// </summary>
	public static T[][][] GetSubArray<T>( T[][][] data, int inSize, int offsetX, int offsetY, int offsetZ)
	{
		
		int xLen = Mathf.Min (data.Length - offsetX, inSize);
		int yLen = Mathf.Min (data [0].Length - offsetY, inSize);
		int zLen = Mathf.Min (data [0] [0].Length - offsetZ, inSize);
		
		
		T[][][] arrayOut = new T[xLen] [][];
		for (int x = 0; x < xLen; x++) {
			arrayOut [x] = new T[yLen] [];
			for (int y = 0; y < yLen; y++) {
				arrayOut [x] [y] = new T[zLen];
				for (int z = 0; z < zLen; z++) {
					arrayOut [x] [y] [z] = data [x + offsetX] [y + offsetY] [z + offsetZ];
				}
			}
		}
		return arrayOut;
		
	}
	#endregion

    #region Coroutines

    /// <summary>
    /// Stops when noiseFreqs is shorter than noiseStrengths. Otherwise it runs InitWorkingVariables
    /// on a Loom worker under a lock on this, polling the captured busy flag until the worker
    /// clears it.
    /// </summary>
    IEnumerator GenerateDensityCoroutine (Vector3 position, Vector3 scale, int CALCS_PER_FRAME = 2048)
    {

			if (noiseFreqs.Length < noiseStrengths.Length) {
					Debug.LogWarning ("PreGenerate was not called prior to GenerateDensity. Exiting before crash.");
					yield break;
			}

			bool busy = true;
			Loom.RunAsync (() => {
		
					lock (this) {
							InitWorkingVariables ();
					}
		        	busy = false;
			});

			while (busy) {

					yield return new WaitForSeconds (0.00001f);
			}
    }
	#endregion

}
