using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Common.Managers {
	/// <summary>
	/// Client of the game's server: GET ServerUrl + method with the parameters in the query; the
	/// answer is a JSON object.
	/// </summary>
	public class RequestManager : MonoBehaviour {
		public delegate void RequestResultHandler(Result res);

		protected const string PLAYERPREFS_UID = "user_uid";

		public static RequestManager instance;

		/// <summary>
		/// Set in the scene.
		/// </summary>
		public string ServerUrl;

		public string UID {
			get { return PlayerPrefs.GetString(PLAYERPREFS_UID); }
		}

		void Awake() {
			if (instance != null && instance != this) {
				Destroy(this.gameObject);
			} else {
				instance = this;
				DontDestroyOnLoad(this.gameObject);
			}
		}

		public void MakeGetRequest(string method, RequestResultHandler handler) {
			MakeGetRequest(method, new Dictionary<string, object>(), handler);
		}

		public void MakeGetRequest(string method, string name, string value, RequestResultHandler handler) {
			MakeGetRequest(method, new Dictionary<string, object> { { name, value } }, handler);
		}

		public void MakeGetRequest(string method, Dictionary<string, object> parameters, RequestResultHandler handler) {
			string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
			string url = ServerUrl + method + (query.Length > 0 ? "?" + query : string.Empty);
			// The request runs on its own object, so it outlives the scene that made it.
			Coroutiner.StartCoroutine(Request(url, handler));
		}

		protected IEnumerator Request(string url, RequestResultHandler handler) {
			WWW www = new WWW(url);
			yield return www;
			handler(new Result(www.text, www.error != null, www.error));
		}

		/// <summary>
		/// The server's answer. A member "error" is a refusal by the server (isErrorResult); a member
		/// "list" holds the items; the other members are its params. A failed connection or a body
		/// that is not JSON is an error that is not the server's (isError only).
		/// </summary>
		public class Result {
			public readonly string text;
			public readonly bool isError;
			public readonly bool isErrorResult;
			public readonly string error;
			protected readonly JObject data;

			public Result(string text, bool isError, string error) {
				this.text = text;
				this.isError = isError;
				this.error = error;
				if (!isError) {
					try {
						data = JObject.Parse(text);
					} catch (JsonException e) {
						this.isError = true;
						this.error = e.Message;
					}
				}
				if (data != null && data["error"] != null) {
					this.isError = isErrorResult = true;
					this.error = data["error"].ToString();
				}
			}

			protected Result(JObject item) {
				text = item.ToString();
				data = item;
			}

			public bool isList {
				get { return data != null && data["list"] is JArray; }
			}

			public int listItemsCount {
				get { return isList ? ((JArray)data["list"]).Count : 0; }
			}

			public Result GetListItemResult(int i) {
				return new Result((JObject)data["list"][i]);
			}

			public T GetResultParamValue<T>(string name, T def) {
				JToken value = data != null ? data[name] : null;
				if (value == null) {
					return def;
				}
				try {
					return value.ToObject<T>();
				} catch (Exception) {
					return def;
				}
			}

			/// <summary>
			/// ServerUrl + "image/" + type + "/" + the param's value; def when the param is missing or empty.
			/// </summary>
			public string GetResultParamImageUrl(string type, string name, string def = null) {
				string value = GetResultParamValue<string>(name, null);
				if (string.IsNullOrEmpty(value)) {
					return def;
				}
				return instance.ServerUrl + "image/" + type + "/" + value;
			}
		}
	}
}
