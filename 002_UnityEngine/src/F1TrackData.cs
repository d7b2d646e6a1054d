/*
 * Describes one track and loads its prefab asynchronously from Resources under Tracks.
 * StartLoadAsync begins the request, the IsLoaded getter takes the finished asset, and Instantiate
 * returns null until IsLoaded has reported true.
 */
using UnityEngine;

[CreateAssetMenu( menuName="F1/Track Data" )]
public class F1TrackData : ScriptableObject
{
	public string GrandPrixName;
	public string PrefabName;

	[Header("Country")]
	public Sprite CountryFlag;
	public string CountryCode;
	[Tooltip("Will be displayed in the Series selection screen")]
	public string CountryDisplayName;
	
	public int NumberOfCorners = 10;
	public int TimeAtFullThrottle = 50;

	public enum Rating {
		Low,
		Medium,
		High
	}

	public Rating CornerRating = Rating.Medium;
	public Rating StraightsRating = Rating.Medium;

	// Async Loading
	protected		ResourceRequest resourceRequest = null;
	protected 		GameObject prefab = null;

	public bool StartLoadAsync()
	{
		// A second call while a request is pending or after loading does nothing. The return value
		// is true in every case.
		if ( resourceRequest != null || prefab != null )
		{
			return true;
		}

		resourceRequest = Resources.LoadAsync( "Tracks/"+PrefabName );
		return true;
	}

	public void Unload()
	{
		prefab = null;
		Resources.UnloadUnusedAssets();
	}

	public bool IsLoaded
	{
		get {

			// Only this getter moves the finished asset into prefab, so it must be polled before
			// Instantiate.
			if ( resourceRequest != null && resourceRequest.isDone )
			{
				prefab = resourceRequest.asset as GameObject;
				resourceRequest = null;
			}		

			return ( prefab != null );
		}
	}

	public GameObject Instantiate()
	{
		if ( prefab == null )
		{
			return null;
		}

		return Instantiate( prefab );
	}
}
