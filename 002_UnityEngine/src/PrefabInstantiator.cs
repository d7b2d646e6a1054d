using System;
using System.Collections;
using System.Linq;
using UnityEngine;
 
[AddComponentMenu("Zalnovia/System/Prefab Instantiator")]
public class PrefabInstantiator : EnumeratedBehaviour<PrefabInstantiator>
{
	[SerializeField] private string[] m_prefabs;
	private bool m_instantiateStarted = false;
	private bool m_instantiateCompleted = false;

	/// <summary>
	/// Runs at most once per component. Later calls return at once, even while loading is still
	/// under way.
	/// </summary>
	public void Instantiate(Action onInstantiatedCallback, Action onStartedCallback)
	{
		if (m_instantiateStarted) {
			return;
		}
		m_instantiateStarted = true;

		// Duplicates are matched by GameObject name and parent. Only this component is destroyed,
		// not its GameObject.
		if (AllInstances().Any(x => x.name == name && x.transform.parent == transform.parent && x != this))
		{
			// If another instance has loaded at the same time, destroy this one and don't call either callback
			DestroyObject(this);
		}
		else
		{
			// The coroutine belongs to this component, so destroying it or deactivating its
			// GameObject stops loading and no callback fires.
			StartCoroutine(InstantiatePrefabs(onInstantiatedCallback, onStartedCallback));
		}
	}

	/// <summary>
	/// Order matters: all prefabs load inactive, then onInstantiatedCallback runs, then activation,
	/// unloading, onStartedCallback and finally the completed flag.
	/// </summary>
	private IEnumerator InstantiatePrefabs(Action onInstantiatedCallback, Action onStartedCallback)
	{
		int numPrefabs = m_prefabs.Length;
		if (numPrefabs > 0)
		{
			GameObject[] instantiatedPrefabs = new GameObject[numPrefabs];

			// Iterate over all of the prefabs pataching and loading them.
			yield return StartCoroutine(InstantiatePrefabsAwake(instantiatedPrefabs));

			// We've patched and loaded all of the prefabs, publish a messsage so anyone else
			// can patch before the scripts are executed.
			if (onInstantiatedCallback != null)
				onInstantiatedCallback();

			// Iterate over all of the awake methods putting them to sleep and start scripts.
			yield return StartCoroutine(InstantiatePrefabsStart(instantiatedPrefabs));

			// Unload all unused resources
			yield return Resources.UnloadUnusedAssets();

			// Scripts have been executed
			if (onStartedCallback != null)
				onStartedCallback();

			m_instantiateCompleted = true;
		}
		else
		{
			// With nothing to load, both stages are over at once.
			if (onInstantiatedCallback != null)
				onInstantiatedCallback();
			if (onStartedCallback != null)
				onStartedCallback();

			m_instantiateCompleted = true;
		}
	}

	private IEnumerator InstantiatePrefabsAwake(GameObject[] instantiatedPrefabs)
	{
		Debug.Log(Time.realtimeSinceStartup + ": InstantiatePrefabsAwake started.");

		int numPrefabs = instantiatedPrefabs.Length;
		for (int i = 0; i < numPrefabs; ++i)
		{
			string prefabName = m_prefabs[i];
			if (!String.IsNullOrEmpty(prefabName))
			{
				// A child already named this is skipped and its slot stays null, so it is not
				// reactivated later.
				if (transform.Find(prefabName) != null)
				{
					continue;
				}
				
				long memBefore = ZalnoviaCore.GetProcessMemUsed();

				ResourceRequest resourceRequest = Resources.LoadAsync(prefabName);

				while (resourceRequest != null && !resourceRequest.isDone)
					yield return null;

				if (resourceRequest.asset != null)
				{
					GameObject instance = Instantiate(resourceRequest.asset, Vector3.zero, Quaternion.identity) as GameObject;
					
					if (instance != null)
					{
						// Instantiate adds "(Clone)" to the name; restoring the asset name lets
						// the Find check above match it on later runs.
						instance.name = resourceRequest.asset.name;
						instance.transform.parent = transform; // Keep things tidy - all instantiated prefabs will be children of us.
						instantiatedPrefabs[i] = instance;

						// Set all objects to inactive on awake, we'll start them along with their scripts in the next loop.
						// This gives us the opportunity to patch them so scripts that rely on other scripts (not necessarily instances)
						// don't fail because they can't find their dependencies.
						// Also, don't use SetActiveRecursively() here because this method skips over renderers and particle emitters
						instance.SetActive(false);
					}
				}

				long memAfter = ZalnoviaCore.GetProcessMemUsed();

				// Waiting one frame per prefab spreads the load cost, so three prefabs take at
				// least three frames beyond their load waits.
				yield return null;
			}
		}
		Debug.Log(Time.realtimeSinceStartup + ": InstantiatePrefabsAwake completed.");
	}

	private IEnumerator InstantiatePrefabsStart(GameObject[] instantiatedPrefabs)
	{
		// Resume the scripts with their patched dependencies
		int numPrefabs = instantiatedPrefabs.Length;
		for (int i = 0; i < numPrefabs; ++i)
		{
			if (instantiatedPrefabs[i] != null)
			{
				// Enable the object, this will trigger OnEnable() and then awake all scripts that depend on their dependencies being available.
				instantiatedPrefabs[i].SetActive(true); // Don't fire all of the DidActivate() functions at once, spread them out. 
				yield return null;
			}
		}
	}

	public bool IsInstantiated
	{
		get { return m_instantiateCompleted; }
	}
}
