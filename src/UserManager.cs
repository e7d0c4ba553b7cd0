/*
 * Stores the player's profile in PlayerPrefs and an avatar image in the temporary cache, and
 * queues level results for upload. Results are kept as one PlayerPrefs string of query-style
 * entries joined by "###". AddResult appends an entry, SendResults sends only the oldest one, and
 * OnRequestHandler removes it and sends the next, so entries leave in the order they were added.
 * The static sending flag keeps at most one request in flight.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable

public class UserManager : MonoBehaviour {
    protected const string USERPREFS_NAME = "user_name";
    protected const string USERPREFS_EMAIL = "user_email";
    protected const string USERPREFS_COUNTRY = "user_country";
    protected const string USERPREFS_RESULTS = "user_results";
    protected const string AVAFILE = "my_avatar_settings.png";
    protected const string RESULT_SEPARATOR = "###";
    /// <summary>
    /// True from the moment a request is issued until its handler runs; while it is true,
    /// SendResults does nothing.
    /// </summary>
    protected static bool sending;

    public static void SaveUserName(string name) {
        PlayerPrefs.SetString(USERPREFS_NAME, name);
        PlayerPrefs.Save();
    }
    public static void SaveUserEmail(string email) {
        PlayerPrefs.SetString(USERPREFS_EMAIL, email);
        PlayerPrefs.Save();
    }
    public static void SaveUserCountryCode(string code) {
        PlayerPrefs.SetString(USERPREFS_COUNTRY, code);
        PlayerPrefs.Save();
    }
    public static void SaveAvatar(Texture2D texture) {
        if (texture != null) {
            try {
                byte[] bytes = texture.EncodeToJPG();
                string fileDestination = string.Format("{0}/{1}", Application.temporaryCachePath, AVAFILE);
                // Any existing avatar file is removed before writing; failures are logged and go
                // no further.
                if (File.Exists(fileDestination)) {
                    File.Delete(fileDestination);
                }
                File.WriteAllBytes(fileDestination, bytes);
            }
            catch (Exception e) {
                Debug.Log("Error to save avatar: " + e.Message);
                Debug.LogException(e);
            }
        }
    }
    public static string GetName() {
        return PlayerPrefs.GetString(USERPREFS_NAME);
    }
    public static string GetEmail() {
        return PlayerPrefs.GetString(USERPREFS_EMAIL);
    }
    public static string GetCountryCode() {
        // Falls back to the language-based code only while no country has been saved.
        return PlayerPrefs.GetString(USERPREFS_COUNTRY, CountryUtils.GetCountryCodeByCurrentLanguage());
    }
    public static Texture2D GetAvatar() {
        try {
            string fileFrom = string.Format("{0}/{1}", Application.temporaryCachePath, AVAFILE);
            // Any exception while loading yields null instead.
            return Images.LoadImage(fileFrom);
        }
        catch (Exception) {
            return null;
        }
    }
    public static void AddResult(string idCup, string numLevel, int hints, long moves, double spentTime, string combination) {
        // Each entry is a set of key=value pairs joined by '&', for example
        // idCup=2&numLevel=5&hints=0&moves=40&combination=abc.
        string result = string.Format("idCup={0}&numLevel={1}&hints={2}&moves={3}&combination={4}", idCup, numLevel, hints, moves, combination);
        string oldResults = PlayerPrefs.GetString(USERPREFS_RESULTS);
        if (oldResults != null && oldResults.Length > 0) {
            result = oldResults + RESULT_SEPARATOR + result;
        }
        PlayerPrefs.SetString(USERPREFS_RESULTS, result);
        PlayerPrefs.Save();
        // Sending starts straight away; if no request manager exists yet, the result simply stays
        // queued, and while an earlier result is being sent it goes after it.
        SendResults();
    }
    protected static void SendResults() {
        if (Common.Managers.RequestManager.instance != null && !sending) {
            string str = PlayerPrefs.GetString(USERPREFS_RESULTS);
            if (str != null && str.Length > 0) {
                string[] results = str.Split(new string[] { RESULT_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                if (results.Length > 0) {
                    string result = results[0];
                    // Only the first queued entry is parsed. A pair with no '=' or an empty value
                    // splits into one piece and is left out of the request.
                    string[] parampairs = result.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                    var parameters = new Dictionary<string, object>();
                    foreach (string pair in parampairs) {
                        string[] data = pair.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length >= 2) {
                            parameters.Add(data[0], data[1]);
                        }
                    }
                    // The flag is set just before the request, so later calls wait until
                    // OnRequestHandler clears it.
                    sending = true;
                    Common.Managers.RequestManager.instance.MakeGetRequest("result/set", parameters, OnRequestHandler);
                }
            }
        }
    }
    protected static void OnRequestHandler(Common.Managers.RequestManager.Result res) {
        sending = false;
        // On a connection error the entry stays queued and nothing is resent here; the queue moves
        // again only on the next SendResults call, such as one from AddResult.
        if (!res.isError || res.isErrorResult) { // в случае ошибки соединения с сервером нет смысла удалять результат
            // удаляем с пользовательских результатов с PlayerPrefs
            string str = PlayerPrefs.GetString(USERPREFS_RESULTS);
            // Removes the oldest entry: "A###B###C" becomes "B###C", while a single "A" has no
            // separator and becomes empty.
            int seporatorIndex = str.IndexOf(RESULT_SEPARATOR);
            if (seporatorIndex > 0) {
                str = str.Substring(seporatorIndex + RESULT_SEPARATOR.Length);
            }
            else {
                str = string.Empty; // пустая строка - нет результатов для отправки
            }
            PlayerPrefs.SetString(USERPREFS_RESULTS, str);
            PlayerPrefs.Save();
            // отправляем дальше, если есть чего...
            SendResults();
        }
    }
}
