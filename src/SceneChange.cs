using UnityEngine;
using Assets.Scripts.Common;

/// <summary>
/// Every move between scenes goes through here.
/// </summary>
public static class SceneChange
{
	public static void FromAdToMainMenu()
	{
		Application.LoadLevel("MainMenu");
	}

	public static void FromAdvertToMainMenu()
	{
		Application.LoadLevel("MainMenu");
	}

	public static void FromMainMenuToNews()
	{
		Application.LoadLevel("News");
	}

	public static void FromChampionShipToMainMenu()
	{
		Application.LoadLevel("MainMenu");
	}

	public static void FromChampionShipToAuthorization()
	{
		Application.LoadLevel("Authorization");
	}

	public static void FromChampionshipMainMenuToChampionshipMenu()
	{
		Application.LoadLevel("ChampionshipMenu");
	}

	public static void FromChampionshipMenuToChampionshipMainMenu()
	{
		Application.LoadLevel("Championship");
	}

	/// <summary>
	/// The chosen level is handed to the Game scene through SceneSharingInfo.
	/// </summary>
	public static void FromLevelMenuToGame(Level level)
	{
		SceneSharingInfo.CurrentLevel = level;
		Application.LoadLevel("Game");
	}
}
