/*
 * Queues URL downloads, fetches them one at a time in a coroutine with WWW into an ImageCache
 * folder under persistent data, and records each successful URL-to-path mapping in PlayerPrefs so
 * later requests are answered from disk. Callers register FileDownloadHandler callbacks per URL,
 * and a request for a URL already pending only adds its handler. Results are collected during the
 * coroutine and all handlers are called together through CallResultHandlersIfDownloaded once the
 * queue runs empty. The component keeps itself as a single persistent instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Common.Managers {
	public class FileDownloadManager : MonoBehaviour {
		public delegate void FileDownloadHandler(FileDownloadManager manager, bool success, string uri, string localpath);

		protected class FileDownloadInfo {
			public string _uri;
			public string _localpath;
			public double _fileSize;
			public bool _isRetry;

			public bool _result;
		}

		protected const string PREFS_PREFIX = "FILE_CACHE_";
		protected const string PREFS_ALL_CACHE = "FILE_CACHE";

		/// <summary>
		/// Keyed by URL; holds the combined handler chain of a pending download and may hold null
		/// after DeleteDelegate removes the last handler.
		/// </summary>
		protected Dictionary<string, Delegate> fileDownloadDelegates = new Dictionary<string, Delegate>();
		protected Queue<FileDownloadInfo> fileDownloads = new Queue<FileDownloadInfo>();
		protected Queue<FileDownloadInfo> fileDownloadsResults = new Queue<FileDownloadInfo>();
		public static FileDownloadManager instance;

		protected string LocalDownLoadFolder;
		protected bool _downloadingCicleEnded;

		public FileDownloadManager() {
		}

		/// <summary>
		/// A later copy destroys its own GameObject, so instance stays the first one.
		/// </summary>
		void Start() {
			if (instance != null && instance != this) {
				Destroy(this.gameObject);
			} else {
				instance = this;
				DontDestroyOnLoad(this.gameObject);

				LocalDownLoadFolder = Application.persistentDataPath + "/ImageCache";
				if (!Directory.Exists(LocalDownLoadFolder)) {
					Directory.CreateDirectory(LocalDownLoadFolder);
				}
			}
		}


		public int GetFilesToDownloadCount() {
			return this.fileDownloads.Count;
		}

		public double GetFilesToDownloadSize() {
			return fileDownloads.Sum(fi => fi._fileSize);
		}

		protected string GetUnicLocalPath(string uri) {
			string localpath = uri.Replace("/", "-");

			localpath = localpath.Replace("\\", "-");
			localpath = localpath.Replace(":", "-");
			localpath = localpath.Replace("?", "-");
			if(localpath.Length > 200) {
				localpath = localpath.Substring(localpath.Length - 200);
			}

			string pathform = string.Format("{0}/{1}", LocalDownLoadFolder, localpath);
			while(File.Exists(pathform)) {
				pathform = string.Format("{0}/{1}-{2}", LocalDownLoadFolder, DateTime.Now.Ticks, localpath);
			}
			return pathform;
		}

		public void Download(string uri, FileDownloadHandler handler) {
			Download(uri, handler, true, false, false);
		}

		public void Download(string uri, FileDownloadHandler handler, bool start, bool ignoreCache, bool retry) {
			string localpath = GetUnicLocalPath(uri);
			Download(uri, localpath, 0 , handler, start, ignoreCache, retry);
		}

		/// <summary>
		/// A cached path whose file still exists answers synchronously and nothing is queued.
		/// </summary>
		public void Download(string uri, string localpath, double size, FileDownloadHandler handler, bool start, bool ignoreCache, bool retry) {
			if(ignoreCache == false) {
				string filePath = GetFileCache(uri);
				if(filePath != null && File.Exists(filePath)) {
					Debug.Log("FILE IN CACHE from " + uri);
					if(handler != null) {
						handler(this, true, uri, filePath);
					}
					return;
				}
			}

			Debug.Log("ADD FILE TO DOWNLOAD LIST from " + uri + " TO " + localpath);
			// A URL is not enqueued twice while its key exists, but the key is only added when a
			// handler is given, so handler-less repeats enqueue again. A new handler is combined
			// ahead of earlier ones, so it runs first.
			if(fileDownloadDelegates.ContainsKey(uri)) {
				if(handler != null) {
					if(fileDownloadDelegates[uri] != null) {
						fileDownloadDelegates[uri] = handler + (FileDownloadHandler)fileDownloadDelegates[uri];
					} else {
						fileDownloadDelegates[uri] = handler;
					}
				}
			} else {
				this.fileDownloads.Enqueue(new FileDownloadInfo() {
					_uri = uri,
					_localpath = localpath,
					_fileSize = size,
					_isRetry = retry
				});
				if(handler != null) {
					fileDownloadDelegates[uri] = handler;
				}
			}

			// Each call starts another coroutine; they share the queue and each item is dequeued
			// by just one of them.
			if(start) {
				StartDownload();
			}
		}

		public void DeleteDelegate(string uri, FileDownloadHandler handler) {
			if(fileDownloadDelegates.ContainsKey(uri)) {
				fileDownloadDelegates[uri] = (FileDownloadHandler)fileDownloadDelegates[uri] - handler;
			}
		}

		public void CallResultHandlersIfDownloaded() {
			while (this.fileDownloadsResults.Count > 0) {
				FileDownloadInfo fi = this.fileDownloadsResults.Dequeue();
				// Cached before the handlers run, so a handler that asks for the same file again gets it.
				if(fi._result) {
					SetFileCache(fi._uri, fi._localpath);
				}
				Delegate handlers;
				if(fileDownloadDelegates.TryGetValue(fi._uri, out handlers) && handlers != null) {
					((FileDownloadHandler)handlers)(this, fi._result, fi._uri, fi._localpath);
				}
				// A failed download marked for retry keeps its handlers for the next attempt, and
				// they are called again with that result.
				if(fi._result == true || fi._isRetry == false) {
					fileDownloadDelegates[fi._uri] = null;
					fileDownloadDelegates.Remove(fi._uri);
				}
				
				OnFileDownloaded(fi._uri, fi._localpath, fi._result);
			}
			
			if(_downloadingCicleEnded) {
				_downloadingCicleEnded = false;

				OnAllFilesDownloaded();
			}
		}

		static protected void DefaultHandler(FileDownloadManager manager, bool success, string uri, string localpath) {
			Debug.Log(string.Format("Download: {0} is {1}", uri, success));
		}

		public void StartDownload() {
			StartCoroutine(DownloadAllFiles());
		}

		/// <summary>
		/// Failed retry downloads go back on the queue after the loop but only run when
		/// StartDownload is next called; handlers for the whole batch run at the end.
		/// </summary>
		protected IEnumerator DownloadAllFiles() {
			List<FileDownloadInfo> failDownloadList = new List<FileDownloadInfo>();
			while(fileDownloads.Count > 0) {
				FileDownloadInfo fi = this.fileDownloads.Dequeue();

				WWW www = new WWW(fi._uri);

				yield return www;

				if (www.isDone && www.error == null) {
					fi._result = true;
					File.WriteAllBytes(fi._localpath, www.bytes);

					this.fileDownloadsResults.Enqueue(fi);
				} else {
					fi._result = false;
					this.fileDownloadsResults.Enqueue(fi);
					if(fi._isRetry == true) {
						failDownloadList.Add(fi);
					}
				}
			}
			foreach (FileDownloadInfo fi in failDownloadList) {
				fileDownloads.Enqueue(fi);
			}
			CallResultHandlersIfDownloaded();
		}

		protected void OnFileDownloaded(string uri, string localpath, bool success) {
			Debug.Log("EVENT Publish: FileDownloadEvent: " + uri);
		}

		protected void OnAllFilesDownloaded() {
			Debug.Log("EVENT Publish: AllFilesDownloadEvent");
		}

		protected string GetFileCache(string uri) {
			return PlayerPrefs.GetString(PREFS_PREFIX + uri);
		}

		protected void SetFileCache(string uri, string localpath) {
			PlayerPrefs.SetString(PREFS_PREFIX + uri, localpath);
			PlayerPrefs.Save();
		}
	}
}
