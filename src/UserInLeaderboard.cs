/*
 * Fills one leaderboard row from a player's result item: medal or place number, name, points,
 * avatar and country flag. The row is highlighted when its id equals the request manager's UID.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInLeaderboard : MonoBehaviour {
  public Text Place;
  public Text Name;
  public Text Value;
  public Common.ImageFromWeb Avatar;
  public Image Flag;
  public Image Medal;
  public Image Selection;

  public Sprite spriteGoldMedal;
  public Sprite spriteSilverMedal;
  public Sprite spriteBronzeMedal;

	public void UpdateByUserInfo(Common.Managers.RequestManager.Result res) {
    string place = res.GetResultParamValue<string>("place", string.Empty);
    // Places are compared as strings, so only exactly "1", "2" and "3" get a medal and an empty
    // place text. Anything else, including an empty value, shows the raw text.
    if (place == "1") {
      Medal.sprite = spriteGoldMedal;
      Medal.gameObject.SetActive(true);
      Place.text = string.Empty;
    } else if (place == "2") {
      Medal.sprite = spriteSilverMedal;
      Medal.gameObject.SetActive(true);
      Place.text = string.Empty;
    } else if (place == "3") {
      Medal.sprite = spriteBronzeMedal;
      Medal.gameObject.SetActive(true);
      Place.text = string.Empty;
    } else {
      Medal.gameObject.SetActive(false);
      Place.text = place;
    }
    Name.text = res.GetResultParamValue<string>("name", string.Empty);
    Value.text = res.GetResultParamValue<string>("points", string.Empty);
    Avatar.SetImageUrl(res.GetResultParamImageUrl("user", "avatar", null));
    // A missing country falls back to "RU", and a code with no flag sprite hides the flag.
    Flag.sprite = CountryUtils.GetFlagSpriteByCode(res.GetResultParamValue<string>("country", "RU"));
    if (Flag.sprite == null)
      Flag.gameObject.SetActive(false);
    Selection.gameObject.SetActive(Common.Managers.RequestManager.instance.UID == res.GetResultParamValue<string>("id", string.Empty));
  }
}
