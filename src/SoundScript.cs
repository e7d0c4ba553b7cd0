using UnityEngine;

/// <summary>
/// The one sound player, made on a persistent object on first use.
/// </summary>
public class SoundScript : MonoBehaviour
{
	private static SoundScript _instance;
	private AudioSource _audioSource;

	public static SoundScript GetInstance()
	{
		if (_instance == null)
		{
			GameObject soundObj = new GameObject("SoundScript");
			DontDestroyOnLoad(soundObj);
			_instance = soundObj.AddComponent<SoundScript>();
			_instance._audioSource = soundObj.AddComponent<AudioSource>();
		}
		return _instance;
	}

	/// <summary>
	/// Plays the clip Resources/Sounds/name.
	/// </summary>
	public void Play(string name)
	{
		_audioSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
	}
}
