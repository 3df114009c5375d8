/*
 * Loads a book's content bundle from the device and sets up the augmented reality for it. Start
 * reads the current book id, shows the downloading panel and starts a coroutine. If the bundle
 * file exists, LoadAssetBundle shows load progress and records the bundle's textures and audio
 * clips by name. It then builds either the bundle's product prefab or an empty book object, each
 * with an AudioSource handed to ManageAR. Half a second later it loads a Vuforia dataset XML from
 * the same folder, and LoadArDatabase sets up the new trackables.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using Vuforia;

public class AssetBundleLoader: MonoBehaviour
{
	[Serializable]
	public class NamedTexture
	{
		public string name;
		public Texture2D texture;
	}
	
	[Serializable]
	public class NamedSounds
	{
		public string nameClip;
		public AudioClip clip;
	}

	public string bookId;
	public GameObject pnlDownloadingScreen;
	public Image loadSlider;
	public List<NamedSounds> allAudioClips = new List<NamedSounds>();
	public List<NamedTexture> allTextures = new List<NamedTexture>();
	public string contentPath;
	private AssetBundleCreateRequest _bundleLoadRequest;
	private ManageAR _manageAr;
	private string _modeAr;

	void Awake()
	{
		// Set in Awake so the path is ready before Start's coroutine builds file paths from it.
		contentPath = Path.Combine(Application.persistentDataPath, "data");
	}
	
	void Start()
	{
		bookId = LoadBooks.CurrentBook;
		// With no current book nothing loads, the panel is not shown and _manageAr is never looked
		// up.
		if (string.IsNullOrEmpty(bookId)) return;
		
		StartCoroutine(ActiveProduct());
		
		pnlDownloadingScreen.SetActive(true);
		_manageAr = FindObjectOfType<ManageAR>();
	}

	IEnumerator ActiveProduct()
	{
		yield return new WaitForEndOfFrame();
		// For bookId "6" this is <persistentDataPath>/data/6/data; if the file is missing the
		// coroutine ends quietly and the downloading panel stays visible.
		var data = Path.Combine(contentPath, bookId, "data");
		if (File.Exists(data))
		{
			StartCoroutine(LoadAssetBundle(data));
		}
	}
	public IEnumerator LoadAssetBundle(String path)
	{
		loadSlider.fillAmount = 0;
		// The fill image follows the request's progress each frame until isDone, then is forced to
		// 1.
		_bundleLoadRequest = AssetBundle.LoadFromFileAsync(path);
		while (!_bundleLoadRequest.isDone)
		{
			loadSlider.fillAmount = _bundleLoadRequest.progress;
			yield return null;
		}
		loadSlider.fillAmount = 1;


		var myLoadedAssetBundle = _bundleLoadRequest.assetBundle; yield return myLoadedAssetBundle;
		if (myLoadedAssetBundle == null)
		{
			// On failure the panel is hidden and the request cleared, so the texture and audio
			// lists stay empty.
			pnlDownloadingScreen.SetActive(false);
			_bundleLoadRequest = null;
			
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}

		// All clips and textures are loaded before Unload(false), which keeps already loaded
		// assets, so the stored references stay usable after the bundle is released.
		var audios = myLoadedAssetBundle.LoadAllAssets<AudioClip>();
		var textures = myLoadedAssetBundle.LoadAllAssets<Texture2D>();


		if (textures.Length != 0)
		{
			foreach (var texture in textures)
			{
				allTextures.Add(new NamedTexture
				{
					name = texture.name,
					texture = texture
				});
			}
		}

		if (audios.Length != 0)
		{
			foreach (var audio in audios)
			{
				allAudioClips.Add(new NamedSounds
				{
					nameClip = audio.name,
					clip = audio
				});
			}
		}

		var list = myLoadedAssetBundle.GetAllAssetNames().ToList();

		// Takes the first asset path containing "product", e.g. "assets/x/product_a.prefab" gives
		// "product_a"; with no match Find returns null, the name is null and the else branch runs.
		var product = Path.GetFileNameWithoutExtension(list.Find(x=>x.Contains("product")));
		
		
	
		
		if (!string.IsNullOrEmpty(product))
		{
			AssetBundleRequest assetLoadRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>(product);
			yield return assetLoadRequest;

			//Instantiate GameObject
			if (assetLoadRequest.asset != null)
			{
				GameObject newProduct = Instantiate(assetLoadRequest.asset as GameObject);
				// Removes the "(Clone)" suffix Unity adds to instantiated objects.
				yield return newProduct.name = newProduct.name.Replace("(Clone)", "");
				
				
				var audioSource = newProduct.AddComponent<AudioSource>();
				_manageAr.arPlayer = audioSource;
				//Unload Asset Bundle
				myLoadedAssetBundle.Unload(false);

				pnlDownloadingScreen.SetActive(false);
				
				yield return new WaitForSeconds(.5f);
				// The dataset XML is named after the product and sits in the book's folder, with
				// backslashes turned into forward slashes.
				var buildPath = Path.Combine(contentPath,bookId,product+".xml").Replace("\\", "/");
				LoadArDatabase(buildPath,false);
			}
		}
		else
		{
			// The name of the asset containing "mode" later decides whether LoadArDatabase treats
			// trackables as Paint2D or Audio.
			_modeAr = Path.GetFileNameWithoutExtension(list.Find(x => x.Contains("mode")));
			// LoadArDatabase finds this object again by the name "book <id>" and hangs the
			// trackable group under it.
			var newProduct = new GameObject("book "+bookId);
			var audioSource = newProduct.AddComponent<AudioSource>();
			_manageAr.arPlayer = audioSource;
			myLoadedAssetBundle.Unload(false);
			pnlDownloadingScreen.SetActive(false);
			yield return new WaitForSeconds(.5f);
			var buildPath = Path.Combine(contentPath,bookId,"book-"+bookId+".xml").Replace("\\", "/");
			LoadArDatabase(buildPath,true);
		}
		
	}

	/// <summary>
	/// Loads the dataset from an absolute path, stops the tracker before activating the set and
	/// then restarts it; activation and start failures are only logged and setup goes on.
	/// </summary>
	private void LoadArDatabase(string dataSetName,bool noPrefab)
	{
		ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		var dataSet = objectTracker.CreateDataSet();
		if (dataSet.Load(dataSetName, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
		{
			{
				objectTracker.Stop();  // stop tracker so that we can add new dataset
			
				if (!objectTracker.ActivateDataSet(dataSet))
				{
					Debug.Log("<color=yellow>Failed to Activate DataSet: " + dataSetName + "</color>");
				}

				if (!objectTracker.Start())
				{
					Debug.Log("<color=yellow>Tracker Failed to Start.</color>");
				}


				// Book "6" puts each Paint2D trackable under a child named "Paint2D" of an object
				// named after the dataset file.
				if (bookId=="6")
				{
					var trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
					GameObject parentAr;
					// Reuses an existing object with the dataset file's name, or else creates an
					// empty one.
					if (!GameObject.Find(Path.GetFileNameWithoutExtension(dataSetName)))
					{
						parentAr = new GameObject(Path.GetFileNameWithoutExtension(dataSetName));
					}
					else
					{
						parentAr = GameObject.Find(Path.GetFileNameWithoutExtension(dataSetName));
					}
					foreach (var trackable in trackableBehaviours)
					{
						// Only trackables still named "New Game Object" are set up, and renaming
						// them to their TrackableName makes later passes skip them.
						if (trackable.name != "New Game Object") continue;
						trackable.gameObject.name = trackable.TrackableName;

						// The text before the first '-' picks the kind, e.g. "Paint2D-01" gives
						// "Paint2D".
						var image = trackable.TrackableName.Split('-');
					
						
						trackable.gameObject.AddComponent<TurnOffBehaviour>();
						if (image[0] == "Paint2D")
						{
							var obj = parentAr.transform.Find("Paint2D");
							trackable.transform.parent = obj;
							trackable.gameObject.AddComponent<DefaultTrackableEventHandler>().modelar =
								DefaultTrackableEventHandler.ModleAR.Paint2D;
							trackable.GetComponent<DefaultTrackableEventHandler>().Music = true;
						
							
							var artPrefab = obj.GetComponent<initPaint2D>().ArBtn;
							GameObject instantiatedPrefab = null;
							var modal = new GameObject("Game Object");
							modal.transform.SetParent(trackable.transform);
							modal.transform.localScale=Vector3.one;
							
							
							if (artPrefab != null)
							{
								instantiatedPrefab = Instantiate(artPrefab, modal.transform);
							}
						
							// ScaleObj is only added when a prefab was actually placed under the
							// holder.
							if (instantiatedPrefab != null)
							{
								modal.AddComponent<ScaleObj>();
							}

						}
					}
				}

				if (noPrefab)
				{
					var book = GameObject.Find("book "+bookId);
					
					GameObject parentAr;
					// The match is case-sensitive and looks for the lowercase "paint2d".
					if (_modeAr.Contains("paint2d"))
					{
						parentAr = new GameObject("Paint2D");
					}
					else
					{
						parentAr = new GameObject("Audio");
					}
					parentAr.transform.SetParent(book.transform);
					var trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
					foreach (var trackable in trackableBehaviours)
					{
						if (trackable.name != "New Game Object") continue;
						trackable.gameObject.name = trackable.TrackableName;
						
						trackable.gameObject.AddComponent<TurnOffBehaviour>();
						trackable.transform.parent = parentAr.transform;
						if (_modeAr.Contains("paint2d"))
						{
							trackable.gameObject.AddComponent<DefaultTrackableEventHandler>().modelar =
								DefaultTrackableEventHandler.ModleAR.Paint2D;
						}
						else
						{
							trackable.gameObject.AddComponent<DefaultTrackableEventHandler>().modelar =
								DefaultTrackableEventHandler.ModleAR.Audio;
						}
						trackable.GetComponent<DefaultTrackableEventHandler>().Music = true;
						// A trackable gets a sound only when a recorded clip has exactly its
						// TrackableName.
						if (GetAudioClipByName(trackable.TrackableName) != null)
						{
							trackable.GetComponent<DefaultTrackableEventHandler>().Sound =
								GetAudioClipByName(trackable.TrackableName).clip;
						}

						// In this branch every new trackable gets a scaled holder with ScaleObj,
						// whether or not anything is placed in it.
						var modal = new GameObject("GameObject");
						modal.transform.SetParent(trackable.transform);
						modal.transform.localScale=Vector3.one;
						modal.AddComponent<ScaleObj>();
					}
				}
			}
		}
		else
		{
			Debug.LogError("<color=yellow>Failed to load dataset: '" + dataSetName + "'</color>");
		}
	}

	/// <summary>
	/// Returns the first entry with that name, or null when none matches.
	/// </summary>
	public NamedTexture GetTextureByName(string textureName)
	{
		return allTextures.FirstOrDefault(namedTexture => namedTexture.name == textureName);
	}
	public NamedSounds GetAudioClipByName(string clipName)
	{
		return allAudioClips.FirstOrDefault(namedSound => namedSound.nameClip == clipName);
	}
}
