/*
 * Runs one session of the pimple-popping game. Awake wires the scene controllers together. Start
 * then loads saved progress from PlayerPrefs, builds the SpawnController and sets up the level
 * picked from the saved level number. Pop, fail, eye-poke and button callbacks from those
 * controllers update counters, the mega meter, face mood and overlays, and leave a pending
 * m_popFeedback value that DoFeedback later plays. When every spawned pimple is popped the level
 * completes and the saved level advances, and the retry or next-level coroutines tear down the
 * faces and call SetupForLevel again, while a timer ticked in Update shows interstitial ads and
 * postpones them while a mega is engaged.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The Game Manager script tasked with the following things:
/// - Spawn Pimples
/// - Keep track of successful/failed pops
/// 				If a mega pimple was popped, normal pimple spawning will continue
///
/// </summary>
public class MPPGameManager: MonoBehaviour
{
	private const string GAME_DATA_KEY = "game_data";

	/// <summary>
	/// Maps each head view to the face object instantiated for it; rebuilt on every SetupForLevel
	/// and handed to the view controller by reference.
	/// </summary>
	protected Dictionary<HeadView, GameObject> m_viewRoots;

	protected PimpleImpl m_activePimple;
	/// <summary>
	/// Counts required pops this level, megas included, since OnPimpleSuccess increments it before
	/// checking the type.
	/// </summary>
	protected short m_pimplesPopped;
	/// <summary>
	/// Number of pops that fills the mega meter once, taken from the level's batch data.
	/// </summary>
	protected short m_popsUntilNextMega;
	protected short m_megasPopped;
	protected short m_pimplesSpawned;
	/// <summary>
	/// Megas still to spawn this level; decremented each time a mega spawn is started.
	/// </summary>
	protected short m_megasToSpawn;
	protected bool m_hasActiveMega;
	protected short m_eyePokes;
	/// <summary>
	/// Time.time of the first poke in the current poke streak; 0 means no streak.
	/// </summary>
	protected float m_timeOfLastPoke;
	/// <summary>
	/// Outcome waiting to be played by DoFeedback, which resets it to Unpopped.
	/// </summary>
	protected PopFeedback m_popFeedback;
	protected Timer m_adsTimer;

	/// <summary>
	/// Persisted progress; replaced by LoadGameData when PlayerPrefs holds a saved copy.
	/// </summary>
	protected GameData m_gameData = new GameData ();

	/// <summary>
	/// Seconds between interstitials; ADS_EXTENSION is the shorter delay used to check again while
	/// a mega is engaged.
	/// </summary>
	protected float ADS_INTERVAL = 240f;
	protected float ADS_EXTENSION = 60f;
	protected Color[] m_debugHairColors;

	private const string GLASSES_STRING = "Glasses";
	private const string MOUSTACHE_STRING = "Moustache";
	private const string LEVEL_STRING = "Level";

	protected MPPScreenManager m_screenManager;
	[SerializeField] protected MPPCameraViewController m_viewController;
	[SerializeField] protected MegaMeterController m_meterController;
	[SerializeField] protected MPPOverlayManager m_overlayManager;
	[SerializeField] protected MPPCameraManager m_cameraManager;
	[SerializeField] protected HintService m_hintService;
	[SerializeField] protected GameMenuController m_menuController;
	[SerializeField] protected RectTransform m_bottomCanvasRect;
	[SerializeField] protected RectTransform m_debugBotCanvasRect;
	[SerializeField] protected ShareImageManager m_shareImageManager;

	protected SpawnController m_spawnController;


	/// <summary>
	/// Upward shifts applied to the bottom canvases' anchored positions so the buttons clear the
	/// banner ad.
	/// </summary>
	protected float ADS_TABLET_OFFSET = 22.33f;
	protected float ADS_PHONE_OFFSET = 67f;
	/// <summary>
	/// Index into m_debugHairColors; -1 before any color is chosen, so the first CycleHairColors
	/// call lands on 0.
	/// </summary>
	protected int m_debugHairIndex = -1;

	public bool HasActiveMega
	{
		get{ return m_hasActiveMega; }
		// Setting true locks the view and disables the view buttons; setting false only unlocks
		// the view and does not re-enable the buttons.
		set
		{
			if (value) {
				m_viewController.IsViewLocked = true;
				m_viewController.DisableButtons ();
			} else {
				m_viewController.IsViewLocked = false;
			}

			m_hasActiveMega = value;
		}
	}

	public short CurrentLevel
	{
		get{ return m_gameData.currentLevel; }
	}

	public void Awake()
	{
		// Missing Inspector references are filled by scene lookups; the view controller must exist
		// under the main camera when unassigned, because Initialize is called on it right away.
		if(FindObjectOfType (typeof(MPPScreenManager)) != null) {
			m_screenManager = FindObjectOfType (typeof(MPPScreenManager)) as MPPScreenManager;
		}
			
		if (m_viewController == null) {
			m_viewController = Camera.main.gameObject.
			GetComponentInChildren<MPPCameraViewController> ();
		}
		m_viewController.Initialize (this);

		if (m_overlayManager == null) {
			m_overlayManager = FindObjectOfType<MPPOverlayManager> ();
		}

		if (m_meterController == null) {
			m_meterController = FindObjectOfType<MegaMeterController> ();
		}

		if (m_menuController == null) {
			m_menuController = FindObjectOfType<GameMenuController> ();
		}
		m_menuController.Initialize (this);
		// Each call adds the offset again, so a second call would double the shift.
		AdjustLowerButtons ();

		if (m_cameraManager == null) {
			m_cameraManager = FindObjectOfType<MPPCameraManager> ();
		}

		// On lower-end devices Unity skips the top mipmap level, halving texture resolution.
		if (MonoSingleton<GlobalVars>.instance.isDeviceLowerEnd ()) {
			QualitySettings.masterTextureLimit = 1;
		}
		m_cameraManager.Initialize (this);

		// No saved intro key means onboarding has not run, so the onboarding variant is added;
		// otherwise the regular hint service.
		if (PlayerPrefs.GetInt (HintService.INTRO_KEY, -1) == -1) {
			m_hintService = gameObject.AddComponent<OnboardingService> ();
		} else {
			m_hintService = gameObject.AddComponent<HintService> ();
		}
		m_hintService.Initialize (m_overlayManager, m_viewController, m_cameraManager, this);

		Application.targetFrameRate = 60;

		// Created here but not started; OnViewShown starts it.
		m_adsTimer = new Timer (ADS_INTERVAL, false, OnTimesUp);
	}

	public void Start() 
	{
		// Order matters: game data must load before Initialize because UpdateZoom reads the saved
		// level, and Initialize must create the SpawnController before SetupForLevel uses it.
		MonoSingleton<MPPInputManager>.instance.ClearReceivers ();
		LoadGameData ();
		Initialize (); 
		SetupForLevel ();
	}

	public void Update()
	{
		// Advanced by scaled frame time, so the ad interval stops while the game's timeScale is
		// zero.
		if (m_adsTimer != null) {
			m_adsTimer.Update (Time.deltaTime);
		}
	}

	public void Initialize()
	{
		m_cameraManager.HookUpInput ();
		m_cameraManager.UpdateZoom (m_gameData.currentLevel);
		m_spawnController = new SpawnController (m_viewController, this);
	}

	/// <summary>
	/// Timer callback: while the engaged pimple is a mega, the ad is put off by ADS_EXTENSION
	/// seconds and checked again; otherwise an interstitial is shown and the full ADS_INTERVAL
	/// restarts.
	/// </summary>
	private void OnTimesUp()
	{
		//don't show interstitials when showing mega
		if (m_activePimple != null) {
			if (m_activePimple.IsMega ()) {
				Debug.Log ("Re-run timer with shorter time!");
				m_adsTimer.Reset (ADS_EXTENSION);
				return;
			}
		} else {
			Debug.Log ("No active pimple!");
		}
			
		//PPE-22, PPE-26
		ShowInterstitial ();
		m_adsTimer.Reset (ADS_INTERVAL);
	}

	public void ShowInterstitial()
	{
		Debug.Log ("Show Interstitial!");
		MonoSingleton<AdsManager>.instance.ShowInterstitial ();
	}

	public void SetupForLevel()
	{
		// Builds a level from the saved level number: picks the layout and optional accessory,
		// spawns faces, pimples and distractions, resets counters and the meter, starts level
		// audio and saves the choices.
		m_popFeedback = PopFeedback.Unpopped;
		m_viewRoots = new Dictionary<HeadView, GameObject> ();

		Debug.LogError ("Current Level: " + m_gameData.currentLevel);

		// Levels cycle through five layouts: currentLevel 7 gives tLevel 3 and the path "Level3".
		int tLevel = (m_gameData.currentLevel % 5) + 1;

		if (tLevel == 2 || tLevel == 3) {
			m_cameraManager.UpdateZoom (m_gameData.currentLevel);
		}

		string tResourcesPath = LEVEL_STRING + tLevel;

		// currentLevel is zero-based, so the extended, randomized game starts at saved level 5,
		// logged as level 6.
		bool isExtendedGame = (m_gameData.currentLevel + 1) > 5;

		Debug.Log ("MPPGameManager: Setup level for: " + (m_gameData.currentLevel + 1));

		//Only modify/add accessories when we're wihtin level 5++
		if (isExtendedGame) {
			
			//Randomize accessory
			if (m_gameData.hasAccessory == -1) {
				// hasAccessory -1 means no choice yet: layouts 1 and 4 may get glasses, layout 2 a
				// moustache, and others none. The result is stored so a retry loads the same
				// asset; e.g. currentLevel 5 gives tLevel 1 and about an even chance of
				// "Level1Glasses".
				switch (tLevel) {
				case 1:
				case 4:
					if (Random.value > 0.5f) {
						tResourcesPath += GLASSES_STRING;
						m_gameData.hasAccessory = 1;
					} else {
						m_gameData.hasAccessory = 0;
					}
					break;
				case 2:
					if (Random.value > 0.5f) {
						tResourcesPath += MOUSTACHE_STRING;
						m_gameData.hasAccessory = 1;
					} else {
						m_gameData.hasAccessory = 0;
					}
					break;
				case 5:
				default:
					m_gameData.hasAccessory = 0;
					break;
				}
			}
			//Use last saved random accessory
			else if (m_gameData.hasAccessory == 1) {
				// A saved 1 rebuilds the same suffix without a new roll; a saved 0 keeps the plain
				// path.
				switch (tLevel) {
				case 1:
				case 4:
					tResourcesPath += GLASSES_STRING;
					break;
				case 2:
					tResourcesPath += MOUSTACHE_STRING;
					break;
				case 5:
				default:

					break;
				}
			}
		}

		Debug.Log ("MPPGameManager: Looking for data for: " + tResourcesPath);
		// Loaded from Resources by path, e.g. "LevelData/Level2Moustache".
		var tLevelData = Resources.Load ("LevelData/" + tResourcesPath) as LevelData;
		m_pimplesPopped = 0;
		m_megasPopped = 0;
		m_cameraManager.SetInteractionAllowed (false);

		// Without data the counters are reset and interaction is disabled, but no faces are
		// spawned and nothing is saved.
		if (tLevelData == null) {
			Debug.LogError ("Data for " + tResourcesPath + " not found!");
			return;
		}

		//Subsequent runs keep the saved random hair color until the level is completed
		int hairColorIndex = 0;
		// A fresh color is drawn only when none is saved; the SaveGameData at the end keeps it
		// across retries until PrepareGameDataForNextLevel sets it back to -1.
		if (isExtendedGame && m_gameData.hairIndex == -1) {
			hairColorIndex = Random.Range (0, tLevelData.HairColorSet.Colors.Length);
			m_gameData.hairIndex = hairColorIndex;
			m_debugHairIndex = hairColorIndex;
		} 

		m_debugHairColors = tLevelData.HairColorSet.Colors;

		//Spawn a face for each SpawnableArea
		int tFaceCounter = -1;
		// Pre-increment from -1 visits indices 0 through Length-1; a later area with the same
		// SpawnableView replaces the earlier map entry.
		while (++tFaceCounter < tLevelData.SpawnableAreas.Length) {
			var tSpawnArea = tLevelData.SpawnableAreas [tFaceCounter];
			var tFace = Instantiate (tSpawnArea.FacePrefab, tSpawnArea.FaceCenter, Quaternion.identity);
			m_viewRoots [tSpawnArea.SpawnableView] = tFace;

			foreach (var tHair in tFace.GetComponentsInChildren<MPPHairStrandController> ()) {
				tHair.SetGameManager (this);
			}

			// Hair is tinted only in the extended game, with the saved index.
			if (isExtendedGame) {
				var tHairColorer = tFace.GetComponentInChildren<MPPHairColorer> ();
				if (tHairColorer) {
					tHairColorer.ColorHairs (tLevelData.HairColorSet.Colors [m_gameData.hairIndex]);
				}
			}
		}

		//Megas
		if (isExtendedGame) {
			// Extended levels use the "Subsequent" batch values for mega count, spawn amount and
			// pops per meter fill.
			m_megasToSpawn = tLevelData.Batch.MegaSpawnAmountSubsequent;
			m_pimplesSpawned = tLevelData.Batch.SpawnAmountSubsequent;
			m_popsUntilNextMega = tLevelData.Batch.PopsUntilMegaSubsequent;
		} else {
			m_megasToSpawn = tLevelData.Batch.MegaSpawnAmount;
			m_pimplesSpawned = tLevelData.Batch.SpawnAmount;
			m_popsUntilNextMega = tLevelData.Batch.PopsUntilMega;
		}

		// Faces must already be in m_viewRoots, because pimples are spawned into them.
		m_spawnController.SpawnPimplesForLevel (tLevelData, m_viewRoots, isExtendedGame);
		m_spawnController.ToggleFaceColliders (false);

		m_viewController.SetViews (ref m_viewRoots);
		// The meter gets the same one-to-five layout number as the resource path.
		m_meterController.SetLevel((m_gameData.currentLevel % 5) + 1);
		m_meterController.MegasRemaining = m_megasToSpawn;
		m_meterController.SetMeterValue (0);

		//	Load Audio Bank for the level

		MonoSingleton<MPPAudioManager>.instance.LoadLevelClips (tLevelData.LevelAudioSet);

		//Play game music

		MonoSingleton<MPPAudioManager>.instance.PlayBGM (BGM.Main);
		MonoSingleton<MPPAudioManager> .instance.ToggleBGM (PlayerPrefs.GetInt ("bgmIsOn", 1) == 1);

		// One roll is shared by every face, so ShowCheekFreckles compares each face against the
		// same value.
		float tDistractionRand = Random.Range (0f, 100f);

		//Hide every view except the first one
		int i = 0;
		// Starts at 1, so the view with index 0 stays active; every HeadView from 1 up to Count-1
		// needs a face from the level data or the dictionary lookup throws.
		while (++i < (int)HeadView.Count) {
			m_viewRoots [(HeadView)i].gameObject.SetActive (false);
			m_viewRoots [(HeadView)i].gameObject.GetComponent<BoxCollider2D> ().enabled = true;

			//	Check if this has distractions
			var tDistrController = m_viewRoots [(HeadView)i].
			                               gameObject.GetComponentInChildren<MPPDistractionController> ();

			if (tDistrController) {
				if (tDistrController.ShowCheekFreckles (tDistractionRand)) {
					m_spawnController.SpawnDistractionsForFace ((HeadView)i, m_viewRoots [(HeadView)i].gameObject,
						tDistrController);
				} else {
					Debug.Log ("No Distractions Spawned on " + m_viewRoots [(HeadView)i].gameObject.name);
				}
			}
		}

		m_spawnController.ResetMoleCount ();
		m_viewController.InitializeWithView (HeadView.Front, m_cameraManager);
		m_viewController.OnNeutral ();

		// Saving here persists the accessory and hair choices made above, so a retry reproduces
		// the same face.
		SaveGameData ();
	}

	#region GAMEDATA
	public void LoadGameData()
	{
		// An empty or missing value keeps the constructor defaults: level 0, nothing chosen.
		string tGameData = PlayerPrefs.GetString (GAME_DATA_KEY, string.Empty);
		if (!tGameData.Equals (string.Empty)) {
			m_gameData = JsonUtility.FromJson<GameData> (tGameData);
		}
	}

	public void SaveGameData()
	{
		//Save game data
		string tGameDataJSON = JsonUtility.ToJson (m_gameData);
		PlayerPrefs.SetString (GAME_DATA_KEY, tGameDataJSON);
	}
	#endregion

	/// <summary>
	/// Swaps the onboarding service for a regular HintService; Unity defers Destroy to the end of
	/// the frame, while AddComponent takes effect at once.
	/// </summary>
	public void OnTutorialFinished()
	{
		ShowAllActivePimples ();
		m_overlayManager.ShowHelpButton ();
		m_viewController.ShowAllButtons ();
		m_cameraManager.SetInteractionAllowed (true);
		Destroy (m_hintService);
		m_hintService = gameObject.AddComponent<HintService> ();
		m_hintService.Initialize (m_overlayManager, m_viewController, m_cameraManager, this);
	}

	public void ShowAllActivePimples()
	{
		m_viewController.ShowActivePimples ();
	}

	public void HideAllActivePimples()
	{
		m_viewController.HideActivePimples ();
	}

	public bool HasActivePimple()
	{
		return m_activePimple != null;
	}

	public Pimple GetCurrentPimpleType()
	{
		if (m_activePimple) {
			return m_activePimple.m_pimpleType;
		}
		return Pimple.None;
	}

	public int GetCurrentPimpleProgress()
	{
		if (m_activePimple) {
			return m_activePimple.GetProgress ();
		}
		return -1;
	}

	public Vector3 GetCurrentPimpleSqueezablePoint()
	{
		// Needs an engaged pimple; HasActivePimple tells whether one is set.
		return m_activePimple.GetSqueezablePoint ();
	}

	//PPE-31: Fix First Run Hints
	public bool IsFirstRun()
	{
		return m_hintService.IsFirstRun;
	}

	//PPE-31: Fix First Run Hints
	public bool IsActivePimplePopped()
	{
		return m_popFeedback == PopFeedback.Popped;
	}

	public Vector2 GetMenuButtonPos()
	{
		return m_menuController.GetMenuPos ();
	}
		
	//PPE-31: Fix First Run Hints
	public void OnViewLoaded()
	{   
		Debug.Log ("OnViewLoaded: First Run?: " + m_hintService.IsFirstRun);
		if (m_hintService.IsFirstRun) {
			HideAllActivePimples (); 
		}
	}

	public void OnViewShown()
	{
		// Ads start only here, so the interval counts from the first shown view; onboarding runs
		// skip the opening interstitial but still get the banner and the timer.
		m_viewController.IsViewLocked = false;
		m_hintService.StartService ();

		//Do not show ads for onboarding
		if (!m_hintService.IsFirstRun) {
			ShowInterstitial ();
		}

		//Show banner
		MonoSingleton<AdsManager>.instance.ShowBanner(true);

		m_adsTimer.Start (true);
	}

	public void OnPimpleEngaged(PimpleImpl p_pimple)
	{
		// The first engagement of each mega type is stored under its type name in PlayerPrefs, so
		// the achievement unlock fires once per type.
		if (p_pimple.IsMega ()) {

			//Unlock mega in achievements
			int unlocked = PlayerPrefs.GetInt (p_pimple.m_pimpleType.ToString (), 0);
			if (unlocked == 0) {
				MonoSingleton<MPPAchievementsTracker>.instance.OnPimpleUnlock (p_pimple.m_pimpleType);
				PlayerPrefs.SetInt (p_pimple.m_pimpleType.ToString (), 1);
			}

			if (p_pimple.IsPoppable ()) {
				m_meterController.HideFindMegaText ();
			}
		}

		// Engaging clears the feedback so an earlier outcome is not replayed for this pimple.
		m_activePimple = p_pimple;
		m_popFeedback = PopFeedback.Unpopped;
	}

	public void OnPimpleDisengaged()
	{
		m_activePimple = null;
	}

	public IEnumerator OnHurt()
	{
		MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanBad);
		yield return m_overlayManager.ShowHurt ();
	}

	public IEnumerator OnPimpleFail()
	{
		m_viewController.DisableZoomButton ();
		MonoSingleton<MPPAudioManager>.instance.PlayGameSFX(GameSFX.Bad);
		// Mega detection relies on enum order: every type at or after Mega_Radial counts as a
		// mega. Reads m_activePimple, so a pimple must be engaged.
		bool isMega = m_activePimple.m_pimpleType >= Pimple.Mega_Radial;
		if (isMega) {
			yield return m_overlayManager.ShowOhNo ();
		} else {
			yield return m_overlayManager.ShowBad ();
		}
		m_overlayManager.ShowFail ();
		// Set after the overlays finish, so DoFeedback sees the failure only then.
		m_popFeedback = PopFeedback.Failed;
	}

	public IEnumerator OnPimpleSuccess(Pimple p_type, bool p_isPimpleRequired)
	{
		string isDebug = p_isPimpleRequired ? "debug" : "non-debug";
		Debug.Log ("MPPGameManager: Popped a " + isDebug + " " + p_type);
		m_popFeedback = PopFeedback.Popped;
		bool isMega = p_type >= Pimple.Mega_Radial;
		MonoSingleton<MPPAchievementsTracker>.instance.OnPimplePop(p_type);

		// When p_isPimpleRequired is false the pop only shows overlays, re-enables zoom and asks
		// for a hint; counters, meter, mood and level progress stay untouched.
		if (!p_isPimpleRequired) {
			
			m_viewController.DisableZoomButton ();
			yield return new WaitForSeconds (0.5f);
			{
				if (isMega) {
					yield return m_overlayManager.ShowWellDoneOverlay ();
				} else {
					yield return m_overlayManager.ShowGood ();
				}
			}
			m_viewController.EnableZoomButton ();
			m_cameraManager.CallZoomOutPulse ();
			m_hintService.ShowAutoHint ();

			yield break;
		}

		// Counted before the type check, so megas add to m_pimplesPopped too.
		m_pimplesPopped++;

		//Using float so that we get the fractions within the mega sprites
		float popProgress = ((float)m_pimplesPopped / (float)m_popsUntilNextMega);


		if (!isMega) {
			// Past the first fill, the megas popped are subtracted and the remainder taken, in
			// integer arithmetic. E.g. with 4 pops per fill, 9 popped and 1 mega: (9-1)%4 = 0,
			// raised to 4, giving 1.0 (full); with 6 popped: 5%4 = 1, giving 0.25.
			if (m_pimplesPopped > m_popsUntilNextMega) {
				
				//PPE-55 Fix mega meter on replays
				//Solution: Subtract the megas popped to sync it with progress, then calculate decimal of sum
				popProgress = (m_pimplesPopped - m_megasPopped) % m_popsUntilNextMega;

				//A remainder of zero means the meter is full
				if (popProgress == 0) {
					popProgress = m_popsUntilNextMega;
				}

				//Also we divide to normalize the value
				popProgress /= m_popsUntilNextMega;
			}
			// Megas never move the meter; for them popProgress stays the raw ratio.
			m_meterController.SetMeterValue (popProgress);
		}

		//We're using the percentage here so we can adjust faces according to the mood
		float completionPctg = (float)m_pimplesPopped / (m_spawnController.GetTotalSpawned () + m_megasToSpawn);

		// Share of pops over spawned pimples plus megas still to spawn. E.g. 8 popped of 10
		// spawned with 2 megas pending gives 8/12 ≈ 0.67, so Happy; below 0.33 the mood is a
		// near-even random pick between Neutral and Down.
		if (completionPctg > 0.66f) {
			m_viewController.SetMood (FaceMood.Happy);
		} else if (completionPctg > 0.33f) {
			m_viewController.SetMood (FaceMood.Neutral);
		} else if (Random.Range(0, 100) > 50){
			m_viewController.SetMood (FaceMood.Neutral);
		} else {
			m_viewController.SetMood (FaceMood.Down);
		}

		m_viewController.DisableZoomButton ();

		yield return new WaitForSeconds (0.5f);
		{
			if (isMega) {
				yield return m_overlayManager.ShowWellDoneOverlay ();
			} else {
				yield return m_overlayManager.ShowGood ();
			}

		}

		// Hint bookkeeping for the finished pimple runs after the overlay and before mega state is
		// cleared.
		m_hintService.FinalizePimple ();

		// Popping a mega unlocks the view, returns to the main music and counts toward the meter
		// formula above.
		if (isMega) {
			HasActiveMega = false;
			MonoSingleton<MPPAudioManager>.instance.PlayBGM(BGM.Main);
			m_meterController.OnMegaPopped ();
			m_megasPopped++;
			Debug.Log ("GameManager: Popped a mega");
		}

		// The level ends once pops reach GetTotalSpawned(); otherwise a mega spawns only when
		// popProgress is exactly 1.0 and megas remain, else the camera pulses.
		if (m_pimplesPopped < m_spawnController.GetTotalSpawned ()) {
			m_viewController.EnableZoomButton ();

			if (popProgress == 1.0f && m_megasToSpawn > 0) {
				Debug.Log ("GameManager: Spawn a mega");
				m_megasToSpawn--;
				m_cameraManager.ZoomOut (true);
				StartCoroutine (SpawnMegaPimple ());
			} else {
				m_cameraManager.CallZoomOutPulse ();
				yield break;
			}
		} else {
			Debug.Log ("GameManager: We popped everything! We're done here");
			StartCoroutine (OnLevelComplete ());
		}
	}

	public void OnPimpleSuccessStart()
	{
		m_viewController.DisableZoomButton ();
	}

	public void OnHalfwaySqueezed()
	{
		m_overlayManager.ShowSqueezeMore ();
	}

	public void OnHalfwayPulled()
	{
		m_overlayManager.ShowKeepPulling ();
	}

	public IEnumerator OnLevelComplete()
	{	
		m_viewController.HideAllButtons ();
		m_viewController.PlayCleanParticles ();
		// The completion view plays from the front, so the camera switches there first.
		if (m_viewController.CurrentHeadView != HeadView.Front) {
			m_viewController.SwitchView (HeadView.Front, true, true);
		}

		m_popFeedback = PopFeedback.Completed;
		m_cameraManager.ZoomOut (false);
		// After three seconds, a level at cycle position 4 (saved levels 4, 9, 14 …) also starts
		// the end screen without waiting for it, next to the post-level overlay.
		yield return new WaitForSeconds (3);

		//PPE-33: Game Ends Too Soon
		//Check for the game's end first, the last level is 5 (not counting the radndomized ones) 
		if ((m_gameData.currentLevel % 5) == 4) {
			Debug.Log ("MPPGameManager: Finished level " + m_gameData.currentLevel);
			StartCoroutine(m_overlayManager.ShowEndScreenOverlay ());
		}

		// Progress is advanced and saved before the post-level overlay, so Next Level only
		// rebuilds, while Skip Level has to advance itself.
		PrepareGameDataForNextLevel ();
		m_overlayManager.ShowPostLevelOverlay ();
	}

	public IEnumerator SpawnMegaPimple()
	{
		// Locks the view until the mega is popped or the level is retried.
		HasActiveMega = true;
		MonoSingleton<MPPAudioManager>.instance.PlayBGM(BGM.Mega);

		//Show Mega Overlay here
		m_meterController.OnMegaAdded ();
		yield return m_overlayManager.ShowMega ();

		m_meterController.ShowFindMegaText ();
		// The mega spawns only after the announcement overlay finishes.
		m_spawnController.SpawnMegaPimpleUsingSpawnPoints (m_gameData.currentLevel);
		yield return new WaitForSeconds (0.5f);
	}

	/// <summary>
	/// Retry keeps currentLevel and the saved hair and accessory, so the same face is rebuilt; the
	/// waits use real time, so they still finish when timeScale is zero.
	/// </summary>
	public IEnumerator RetryCurrentLevel()
	{
		m_overlayManager.HideOptionsOverlay ();
		m_cameraManager.ZoomOut (true);
		m_viewController.DisableButtons ();
		m_menuController.DisableMenuButtons ();
		m_cameraManager.SetInteractionAllowed (false);

		//PPE-44 
		HasActiveMega = false;

		//PPE-75
		m_meterController.HideFindMegaText ();

		Debug.Log ("GameManager: Retrying current level");
		yield return new WaitForSecondsRealtime (0.5f);
		Debug.Log ("GameManager: Cleaning up views");
		m_spawnController.ClearSpawns ();
		yield return m_viewController.ClearViews ();

		Debug.Log ("GameManager: Unloading level clips");
		MonoSingleton<MPPAudioManager>.instance.UnloadLevelClips ();
		Debug.Log ("GameManager: Unloading unused assets");
		// Level clips and assets are released and memory collected before SetupForLevel loads the
		// next set.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();

		SetupForLevel ();
		yield return null;
	}

	public IEnumerator ProgressToNextLevel()
	{
		// Expects the saved level to be advanced already, by OnLevelComplete or
		// OnSkipLevelBtnClicked.
		m_overlayManager.HidePostLevelOverlay ();
		m_viewController.EndCleanParticles ();
		m_viewController.DisableButtons ();
		m_menuController.DisableMenuButtons ();
		m_cameraManager.SetInteractionAllowed (false);

		Debug.Log ("GameManager: ProgressToNextLevel");
		yield return new WaitForSecondsRealtime (0.5f);
		Debug.Log ("GameManager: Cleaning up views");
		m_spawnController.ClearSpawns ();
		yield return m_viewController.ClearViews ();
		Debug.Log ("GameManager: Unloading level clips");
		MonoSingleton<MPPAudioManager>.instance.UnloadLevelClips ();
		Debug.Log ("GameManager: Unloading unused assets");
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		SetupForLevel ();
		yield return null;
	}

	#region Pimple Events

	public void OnHairEngaged()
	{
		m_cameraManager.SetStrandEngageStatus (true);
	}

	public void OnHairDisengaged()
	{
		m_cameraManager.SetStrandEngageStatus (false);
	}

	//PPE-34: Zoom out when user annoys mole repeatedly
	public void OnEyePoked(ZoomLevel p_zoomLevel)
	{
		//PPE-38: Mole should get annoyed earlier on the game
		if (m_timeOfLastPoke > 0.0f && (Time.time - m_timeOfLastPoke) <= 5.0f) {
			// A poke within 5 s of the streak's first poke counts up, and later pokes do not
			// extend the window. The fourth poke in the window (count 4 > 3) annoys the face, ends
			// the streak and may zoom out.
			m_eyePokes++;
			bool annoyed = m_eyePokes > 3 ? true : false;

			if (annoyed) {
				m_eyePokes = 0;
				m_timeOfLastPoke = 0.0f;

				//SFX
				MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanBad);

				//PPE-38: Mole should get annoyed earlier on the game
				if (p_zoomLevel != ZoomLevel.NONE && !m_hintService.IsFirstRun) {
					m_cameraManager.ZoomOut (true);
				}
			} else {
				MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanAnnoyed);
			}

			m_viewController.CurrentView.PlayEyePokedAnim (annoyed);
		} else { //	Renew the time of Last poke
			MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanAnnoyed);
			m_viewController.CurrentView.PlayEyePokedAnim (false);	
			// Starts a new streak at count 1; a time of 0 after annoyance sends the next poke
			// here.
			m_timeOfLastPoke = Time.time;
			m_eyePokes = 1;
		}
	}
	#endregion


	#region LEVEL END BUTTONS
	public void OnSkipLevelBtnClicked()
	{
		// Skipping bypasses OnLevelComplete, so the level is advanced here before rebuilding.
		PrepareGameDataForNextLevel ();
		StartCoroutine (ProgressToNextLevel ());
	}

	/// <summary>
	/// Called when level succeeds and moves forward
	/// </summary>
	public void OnNextLevelBtnClicked()
	{
		StartCoroutine (ProgressToNextLevel ());
	}
	#endregion

	#region POST LEVEL BUTTONS
	public void OnHomeBtnClicked()
	{
		Debug.Log ("GameManager: Home button clicked");
		MonoSingleton<MPPInputManager>.instance.ClearReceivers ();
		MPPGameLoopManager.Instance.ChangeState (GameState.GS_MAIN_MENU);
	}

	public void OnResetLevelPressed()
	{
		// Re-enters gameplay through the game loop's state change, unlike RetryCurrentLevel.
		MPPGameLoopManager.Instance.ChangeState (GameState.GS_GAMEPLAY);
	}

	/// <summary>
	/// Called when retry button within the fail overlay was clicked
	/// </summary>
	public void OnRetryPressed()
	{
		//PPE-31: Fix First-Run Hints
		//Do not allow zoom out on first-run
		if (!m_hintService.IsFirstRun) {
			m_viewController.EnableZoomButton ();
		}
		m_overlayManager.HideFail ();
		// Resets the engaged pimple, which must still be set after the failure.
		m_activePimple.Reset (); 
		m_menuController.AddHelpPulse (false);
	}

	public void OnDebugSqueezePressed()
	{
		if (m_activePimple != null) {
			m_activePimple.UpdateProgress ();
		}
	}

	#endregion

	#region HELP BUTTON
	public void OnHelpPressed()
	{
		Debug.Log ("GameManager: OnHelpPressed");
		m_menuController.RemoveHelpPulse (false);
		m_hintService.ShowHintIfAvailable ();
	}
	#endregion

	#region OPTIONS BUTTON
	public void OnOptionsPressed()
	{
		Debug.Log ("GameManager: OnOptionsPressed");
		StartCoroutine (m_overlayManager.ShowOptionsOverlay ());
	}
	#endregion

	#region HINT OVERLAY
	public void OnHintShown()
	{
		Debug.Log ("GameManager: OnHintShown");
	}
	#endregion

	#region OPTIONS OVERLAY
	public void OnScreenshotBtnPressed()
	{
		Debug.Log ("GameManager: OnScreenshotBtnPressed");
		var tTexture = m_shareImageManager.Compose();
		StartCoroutine (m_overlayManager.ShowShareOverlay (tTexture));
	} 
	#endregion

	#region SHARE OVERLAY
	public void OnShareBtnPressed()
	{
		Debug.Log ("GameManager: OnShareBtnPressed");
		m_shareImageManager.Share ();
	}
	#endregion

	#region END SCREEN OVERLAY
	public void OnEndScreenShareBtnPressed()
	{
		Debug.Log ("GameManager: OnEndScreenShareBtnPressed");
		m_shareImageManager.Share ();
	}
	#endregion

	public void OnNotMegaPimplePressed()
	{
		m_overlayManager.ShowNotMega ();
	}

	public void OnWrongSidePressed()
	{
		m_overlayManager.ShowNotThisSide ();
	}

	public void OnLargerPimpleSqueezed()
	{
		m_overlayManager.ShowSqueezeSmallFirst ();
	}

	public void OnHasNotPriedOpen()
	{
		m_overlayManager.ShowPullToPry ();
	}

	public void OnPulledBeforeSqueezing()
	{
		m_overlayManager.ShowSqueezeThenPull ();
	}

	public void OnSkipCancelled()
	{
		m_hintService.OnSkipCancelled();
	}

	public void OnSkipConfirmed()
	{
		m_hintService.OnSkipConfirmed ();
	}

	/// <summary>
	/// Called when onboarding hint close is pressed
	/// </summary>
	public void OnHintClosePressed()
	{
		Debug.Log("GameManager: OnClosePressed");
		m_hintService.Reset ();
		StartCoroutine(m_overlayManager.HideOnboardingDialog ());
	}

	public void OnClosePressed()
	{
		Debug.Log("GameManager: OnClosePressed");
		StartCoroutine(m_overlayManager.HideCurrentOverlay ());
	}

	public void OnNextHintPressed()
	{
		m_hintService.ShowNextStep ();
	}

	public void OnPrevHintPressed()
	{
		m_hintService.ShowPrevStep ();
	}

	public void EnableMenu()
	{
		m_menuController.EnableMenuButtons ();
	}

	public void DisableMenu()
	{
		m_menuController.DisableMenuButtons ();
	}

	public void DisableZoom()
	{
		m_viewController.DisableZoomButton ();
	}

	public void OnCameraZoomed()
	{
		m_hintService.ShowAutoHint ();
	}

	public void OnViewChanged()
	{
		m_hintService.ShowAutoHint ();
	}

	public void DoFeedback()
	{
		// Each outcome plays once, because the value is cleared to Unpopped after dispatch.
		switch (m_popFeedback) {
		case PopFeedback.Failed:
			m_viewController.OnPimpleFailed ();
			break;
		case PopFeedback.Popped:
			m_viewController.OnPimplePopped ();
			break;
		case PopFeedback.Completed:
			m_viewController.OnLevelCompleted ();
			m_cameraManager.SetInteractionAllowed (false);
			break;
		default:
			break;
		}

		m_popFeedback = PopFeedback.Unpopped;
	}

	private void PrepareGameDataForNextLevel()
	{
		// Hair and accessory go back to -1 so the next extended level rolls new ones, then the
		// data is saved.
		m_gameData.currentLevel++;

		//Reset some of the data
		m_gameData.hairIndex = -1;
		m_gameData.hasAccessory = -1;

		SaveGameData ();
	}

	#region DEBUG_FUNCTIONS
	public GameObject SpawnDebugPimple (string p_pimple)
	{
		return m_spawnController.SpawnDebugPimple (p_pimple);
	}

	//DEBUG ONLY
	public void ResetOnboarding()
	{
		// Clears every PlayerPrefs key, including saved progress and the intro key, so the next
		// Awake picks the onboarding service.
		PlayerPrefs.DeleteAll ();
	}

	public void CycleHairColors() 
	{
		// Wraps through the level's color set; m_debugHairColors is only filled by SetupForLevel.
		m_debugHairIndex = (m_debugHairIndex + 1) % m_debugHairColors.Length;
		for (int i = 1; i <= m_viewRoots.Count; i++) {
			GameObject tFace = m_viewRoots [(HeadView)i];
			var tHairColorer = tFace.GetComponentInChildren<MPPHairColorer> ();
			if (tHairColorer) {
				tHairColorer.ColorHairs (m_debugHairColors [m_debugHairIndex]);
			}
		}
	}

	#endregion

	//Moves buttons up to make room for ads
	public void AdjustLowerButtons()
	{
		if (MonoSingleton<GlobalVars> .instance.IsTablet ()) {
			m_bottomCanvasRect.anchoredPosition += Vector2.up * ADS_TABLET_OFFSET;
			m_debugBotCanvasRect.anchoredPosition += Vector2.up * ADS_TABLET_OFFSET;
		} else {
			m_bottomCanvasRect.anchoredPosition += Vector2.up * ADS_PHONE_OFFSET;
			m_debugBotCanvasRect.anchoredPosition += Vector2.up * ADS_PHONE_OFFSET;
		}
	}

	private void OnGUI()
	{
	}
}

/// <summary>
/// Saved as JSON under GAME_DATA_KEY through JsonUtility, which stores these public fields.
/// </summary>
[System.Serializable]
public class GameData
{
	/// <summary>
	/// Zero-based level counter; its value modulo 5 picks the layout.
	/// </summary>
	public short currentLevel;
	/// <summary>
	/// -1 means no hair color chosen yet; otherwise an index into the level's HairColorSet.
	/// </summary>
	public int hairIndex;
	/// <summary>
	/// -1 undecided, 0 no accessory, 1 accessory; decided in SetupForLevel.
	/// </summary>
	public int hasAccessory;

	public GameData()
	{
		currentLevel = 0;
		hairIndex = -1;
		hasAccessory = -1;
	}
}
