using System;

/// <summary>
/// A downloaded promo: its image file in persistent data (also the visit-flag key) and its link.
/// </summary>
[Serializable]
public class AdConfig
{
	public string name;
	public string link;
}
