using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using Common.Managers;
using Assets.Scripts.Common;


namespace Assets.Scripts.DayLevelsManagerNS {


	/// <summary>
	/// Менеджер загрузки дневных уровней
	/// </summary>
	public class DayLevelsManager
	{

		/// <summary>
		/// Ссылка для загрузки уровня
		/// </summary>
		private const string LEVEL_LINK = "http://levels.example/daily/level.php";

		/// <summary>
		/// Ссылка для загрузки уровня
		/// </summary>
		private const string LEVEL_LINKUPDATE = "http://levels.example/daily/levelupdate.php";


		/// <summary>
		/// Ссылка для загрузки уровня
		/// </summary>
		private const string LEVEL_LINK_TEST = "http://levels.example/daily/level_test.php";

		/// <summary>
		/// Ссылка для загрузки уровня
		/// </summary>
		private const string LEVEL_LINKUPDATE_TEST = "http://levels.example/daily/levelupdate_test.php";

		/// <summary>
		/// Updatelevels name
		/// </summary>
		private const string LEVEL_updatelevelsname = "updatelevels.xml";

		/// <summary>
		/// _connectionConst in milisecond.1 sec
		/// </summary>
		private const int DLM_1sec = 1000;
		/// <summary>
		/// _connectionConst in milisecond.10 sec
		/// </summary>
		private const int DLM_10sec = 10000;
		/// <summary>
		/// _connectionConst in milisecond.30 sec
		/// </summary>
		private const int DLM_30sec = 30000;
		/// <summary>
		/// _connectionConst in milisecond.1 hour
		/// </summary>
		private const int DLM_1hour = 3600000;


		/// <summary>
		/// дата для скачивания уровней в будущие даты
		/// </summary>
		protected static DateTime _lastDate;
		protected static DateTime _lastDatePast;
		/// <summary>
		/// таймер для скачивания уровней
		/// </summary>
		private static Timer pastTimer = new Timer(TimerCallbackPast);

		private static Timer futureTimer = new Timer(TimerCallback);

		private static Timer updateTimer = new Timer(TimerCallbackUpdateLevels);

		private DayLevelsManager () {}

		/// <summary>
		/// Для запуска на старте
		/// </summary>
		public static void ActivateTimerCallback() {


			Debug.Log("ActivateTimerCallback!!!");

			// Both cursors start at today's midnight. The past walk moves backward from there and
			// the future walk moves forward, one day per step.
			_lastDatePast = new DateTime(DateTime.Today.Year,DateTime.Today.Month,DateTime.Today.Day,0,0,0,0);
			// Due times are staggered at 1 s, 10 s and 30 s so the three jobs don't start
			// together. The past and future callbacks each switch their own timer to one hour
			// after they run, so their 30 s period applies only until the first run ends.
			pastTimer.Change(DLM_1sec, DLM_30sec);

			_lastDate = new DateTime(DateTime.Today.Year,DateTime.Today.Month,DateTime.Today.Day,0,0,0,0);
			futureTimer.Change(DLM_10sec, DLM_30sec);

			// The update check keeps its one-hour period from the start.
			updateTimer.Change(DLM_30sec, DLM_1hour);

		}

		/// <summary>
		/// Timer for checking updatelevels and going updates
		/// </summary>
		/// <param name="state">State.</param>
		private static void TimerCallbackUpdateLevels(object state) {


			// If this download fails or returns nothing, a descriptor saved on an earlier run is
			// processed again. The Update_ marker files keep updates that were already applied
			// from repeating.
			DownloadLevel(GetUpdateLevelLink(),LEVEL_updatelevelsname);
			if (File.Exists(AppDataPath + "//" + LEVEL_updatelevelsname)) {
				DayLevelsUpdate.Run(AppDataPath + "//" + LEVEL_updatelevelsname);
			}

		}


		/// <summary>
		/// Walks backward from today, one day at a time. It skips dates already present and
		/// downloads missing ones, until a date is neither present nor downloadable. Timer
		/// callbacks run on thread-pool threads, so the loaded flags are volatile for readers on
		/// other threads.
		/// </summary>
		private static void TimerCallbackPast(object state)
		{
			Debug.Log("Timer for download day level in past!!!");

			// True once the cursor has moved before today.
			DayLevelLoadedPast = _lastDatePast < DateTime.Today;


			// Only the last index, AmountDayLevels-1, is checked. DownloadLevels saves indexes in
			// order and stops at the first failure, so when files come from it, a present last
			// file means the earlier ones exist too. Dates in the resource range always count as
			// present, so this loop steps over that whole range.
			while (IsExistLevelThisDate(_lastDatePast,AmountDayLevels-1)) {
				_lastDatePast = _lastDatePast - new TimeSpan(1,0,0,0);
				DayLevelLoadedPast = _lastDatePast < DateTime.Today;
			}
			// Stops at the first date that fails or lies outside the download window. The cursor
			// stays on that date for the next hourly run.
			while (DownloadLevels(_lastDatePast, AmountDayLevels)) {
				_lastDatePast = _lastDatePast - new TimeSpan(1,0,0,0);
				DayLevelLoadedPast = _lastDatePast < DateTime.Today;
			}

			Debug.Log("Timer for download day level set back!!!");
			// Replaces the 30 s period, so later runs happen hourly.
			pastTimer.Change(DLM_1hour,DLM_1hour);

		}


		/// <summary>
		/// Timer for download day levels in future
		/// </summary>
		/// <param name="state">State.</param>
		private static void TimerCallback(object state)
		{
			// Mirror of the past walk, moving forward. DayLevelLoaded turns true once the cursor
			// is past today.
			Debug.Log("Timer for download day level in future!!!");

			DayLevelLoaded = _lastDate > DateTime.Today;

			while (IsExistLevelThisDate(_lastDate,AmountDayLevels-1)) {
				_lastDate = _lastDate + new TimeSpan(1,0,0,0);
				DayLevelLoaded = _lastDate > DateTime.Today;
			}
			while (DownloadLevels(_lastDate, AmountDayLevels)) {
				_lastDate = _lastDate + new TimeSpan(1,0,0,0);
				DayLevelLoaded = _lastDate > DateTime.Today;
			}

			Debug.Log("Timer for download day level set back!!!");
			futureTimer.Change(DLM_1hour,DLM_1hour);
		}

		/// <summary>
		/// Downloads are attempted only between the download bounds. Dates inside the resource
		/// bounds are treated as already available and are never fetched.
		/// </summary>
		private static readonly DateTime MIN_DOWNLOADDATE = new DateTime (2014,11,9);
		private static readonly DateTime MAX_DOWNLOADDATE = new DateTime (2119,6,1);
		private static readonly DateTime MIN_RES_DATE = new DateTime (2014,11,9);
		private static readonly DateTime MAX_RES_DATE = new DateTime (2117,1,2,23,59,59);

		public static DayLevelsManager Instance = new DayLevelsManager();

		public static int AmountDayLevels = 1;

		/// <summary>
		/// Captured once at type initialization; every path built by this class starts from this
		/// value.
		/// </summary>
		protected static String AppDataPath = Application.persistentDataPath;

		protected static String AltDataPath = "Levels/Day";
		public static volatile bool DayLevelLoaded = false;

		public static volatile bool DayLevelLoadedPast = false;

		public static string GetLevelFileName (DateTime date, int num)
		{

			// Example: 17 Mar 2015 with num 0 gives daylevel_20150317_0.xml.
			return string.Format ("daylevel_{0}_{1}.xml", date.ToString ("yyyyMMdd"), num) ;
		}

		public static string GetLevelFileNameWOExt (DateTime date, int num)
		{

			return string.Format ("daylevel_{0}_{1}", date.ToString ("yyyyMMdd"), num) ;
		}

		public static string GetLevelFilePath (DateTime date, int num)
		{
			// Prefers the downloaded file in app data. Otherwise it returns a relative path under
			// AltDataPath without the .xml extension, and that path is not checked for existence.
			if (File.Exists (AppDataPath + "//" + GetLevelFileName(date, num)))
				return AppDataPath + "//" + GetLevelFileName(date, num);
			else return AltDataPath+"/" + GetLevelFileNameWOExt(date, num);


		}


		/// <summary>
		/// Return app data path
		/// </summary>
		/// <returns>The app data path.</returns>
		public static string GetAppDataPath ()
		{

			return AppDataPath;
		}

		/// <summary>
		/// Get full filepath via filename
		/// </summary>
		/// <returns>The file by name.</returns>
		/// <param name="fn">Filename.</param>
		public static string GetFileByName(string fn) {
			return AppDataPath + "//" + fn;
		}

		/// <summary>
		/// Проверка наличия уровня в папке приложения или в ресурсах
		/// </summary>
		/// <returns><c>true</c>, if this date was checked, <c>false</c> otherwise.</returns>
		public static bool IsExistLevelThisDate (DateTime date, int num)
		{

			// A date in the resource range counts as present even with no file in app data.
			return File.Exists(AppDataPath + "//" + GetLevelFileName(date,num)) || ((date>=MIN_RES_DATE) && date<=MAX_RES_DATE);

		}

		/// <summary>
		/// Определяет пройден ли уровень
		/// </summary>
		/// <returns><c>true</c> if this instance is passed level this date the specified lvl; otherwise, <c>false</c>.</returns>
		/// <param name="lvl">Lvl.</param>
		public static bool IsPassedLevelThisDate(Level lvl) {


			return LevelsManager.Instance.IsLevelComplited(lvl);

		}
		/// <summary>
		/// Save level in files space
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="filename">Filename.</param>
		protected static void SaveLevel (byte[] data, string filename)
		{
			// FileMode.Create truncates an existing file, so a new download fully replaces the old
			// one.
			using (BinaryWriter writer = new BinaryWriter(File.Open(AppDataPath + "//" + filename, FileMode.Create)))
			{
				writer.Write(data);
			}
		}

		/// <summary>
		/// Download levels for date
		/// </summary>
		/// <param name="date">Date.</param>
		protected static bool DownloadLevels (DateTime date, int amount)
		{
			// Outside the download window, false ends the caller's walk. Inside the resource
			// range, true moves the walk on without any request.
			if ((date>MAX_DOWNLOADDATE) || (date<MIN_DOWNLOADDATE)) return false;
			if ((date>=MIN_RES_DATE) && date<=MAX_RES_DATE)
				return true;

			for (int i = 0; i < amount; i++) {

				// The server number is one-based and the file index zero-based: i = 0 requests
				// num=1 and saves daylevel_<date>_0.xml.
				String url = String.Format("{0}?num={1}&date={2}", GetLevelLink(), i+1, date.ToString("yyyyMMdd"));
				String filename = GetLevelFileName(date, i);

				DownloadLevel(url, filename);

				// DownloadLevel swallows errors, so success is judged by the file being present. A
				// file left from an earlier run also counts.
				if (!File.Exists(AppDataPath + "//" + filename))
					return false;

			}
			return true;
		}


		#region Core Download


		protected static String GetUpdateLevelLink () {
			return LEVEL_LINKUPDATE;
		}

		protected static String GetLevelLink () {
			return LEVEL_LINK;
		}

		/// <summary>
		/// Download level xml
		/// </summary>
		/// <param name="url">URL.</param>
		protected static void DownloadLevel(String url, String filename) {
			// Every exception is logged and swallowed; callers check for the saved file instead.
			try {

				byte[] data = null;

				using (WebClient client = new WebClient()) {
					data = client.DownloadData(url);
				}


				// A null or empty response leaves any existing file untouched.
				if ((data != null) && (data.Length > 0)) {
					SaveLevel(data, filename);
				} else {
					Debug.Log("NO data for level: "+ url);
				}
			} catch (Exception e) {
				Debug.Log("Exception DownloadLevel: " + e);
			}
		}

		#endregion

	}

	/// <summary>
	/// Blocks the calling thread while polling an asynchronous GET.
	/// </summary>
	public class SyncWebRequest
	{
		private string _url;
		private HttpWebRequest _request;
		private IAsyncResult _result;
		private volatile byte[] _data;
		public SyncWebRequest(string url)
		{
			this._url = url;
		}
		public byte[] DownloadData()
		{
			_request = (HttpWebRequest)WebRequest.Create(_url);
			_request.Method = "GET";
			_result = _request.BeginGetResponse(Callback, null);
			// Polls at most 10 times at 500 ms each. The 11th check throws, so the limit is about
			// 5 seconds.
			int i = 0;
			// Also waits for _data, since IsCompleted can turn true before Callback has finished
			// filling it.
			while (!_result.IsCompleted || _data == null)
			{
				i++;
				if (i > 10)
				{
					throw new Exception("http exception");
				}
				Thread.Sleep(500);
			}
			return _data;
		}
		private void Callback(object state)
		{
			WebResponse response = _request.EndGetResponse(_result);
			// The buffer size is taken from the Content-Length header.
			byte[] data = new byte[response.ContentLength];
			using (Stream receiveStream = response.GetResponseStream())
			{
				receiveStream.ReadExactly(data, 0, data.Length);
			}
			// Assigned last, so the poller never sees a partly filled buffer.
			_data = data;
		}
	}


	/// <summary>
	/// реализует логику проверки обновлений для уровней
	/// </summary>
	public static class DayLevelsUpdate {

		/// <summary>
		/// Maps an update name to the level file names it invalidates; refilled on each Run.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string,List<string>> _dict = new System.Collections.Generic.Dictionary<string, List<string>>();

		/// <summary>
		/// удаляет все файлы в папке приложения
		/// </summary>
		public static void RemoveAllDayLevels() {

			var dir = new DirectoryInfo(DayLevelsManager.GetAppDataPath());

			// Deletes every file directly in the app data folder, not only day levels; subfolders
			// are left alone.
			foreach(FileInfo file in dir.GetFiles()){
				file.Delete();
			}


		}

		/// <summary>
		/// удаляет файлы с дневными уровнями которые идут на обновление за месяц
		/// </summary>
		public static void RemoveMonthDayLevels(DateTime dt) {

			// The key is the year plus a two-digit month: March 2015 gives 201503. It matches
			// every file whose name contains it, e.g. daylevel_20150317_0.xml.
			String key = String.Format("{0}{1:D2}",dt.Year,dt.Month); 
			Debug.Log("RemoveMonthDayLevels  ..." + key);

			var dir = new DirectoryInfo(DayLevelsManager.GetAppDataPath());

			bool performLoadingLevels = false; // все стерто значит обновляем

			foreach(FileInfo file in dir.GetFiles()){
				if(file.Name.Contains(key)) {
					file.Delete();
					performLoadingLevels = true;
				}
			}

			// Restarting resets both cursors to today, so both walks run again. Nothing is
			// restarted when no file matched.
			if (performLoadingLevels) {
				DayLevelsManager.ActivateTimerCallback();
			}

		}


		/// <summary>
		/// запуск логики процесса удаления файлов дневных уровней
		/// </summary>
		/// <param name="fname">Fname.</param>
		public static void Run(String fname) {

			// Cleared first because Init uses Dictionary.Add, which throws on a key left over from
			// an earlier run.
			_dict.Clear();
			Init(fname);


			foreach (string k in _dict.Keys) {
				// The Update_<name> marker in app data records that this update was applied; if it
				// exists, the update is skipped.
				string updname = "Update_" + k;


				string key = DayLevelsManager.GetFileByName(updname);

				// Names that resolve outside app data, such as ones containing ../, are skipped.
				if (!IsInsideAppData(key))
					continue;

				if (File.Exists(key)) // уже обрабатывали этот файл
					continue;

				Debug.Log(k);


				List<string> l;
				if (_dict.TryGetValue(k,out l)) {

					foreach (string ls in l) {
						Debug.Log(ls);

						string lsp = DayLevelsManager.GetFileByName(ls);

						if (IsInsideAppData(lsp) && File.Exists(lsp)) {
							File.Delete(lsp);
						}

					}

				}

				// The marker is created only after all deletions, so an exception partway through
				// leaves the update to be retried.
				File.Create(key).Close();

			}
		}

		/// <summary>
		/// проверяет, что путь находится внутри папки приложения
		/// </summary>
		private static bool IsInsideAppData(string path) {
			// Separators are trimmed and exactly one is appended below, so a sibling folder
			// sharing the prefix fails the test: base /data/app does not contain /data/app2/x.
			string baseDir = Path.GetFullPath(DayLevelsManager.GetAppDataPath()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string full = Path.GetFullPath(path);
			return full.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.Ordinal);
		}

		/// <summary>
		/// /разбираем описатель обновлений
		/// </summary>
		/// <param name="fname">Fname.</param>
		private static void Init(String fname) {

			string sdata = null;

			// A read failure falls through to the "asset name" exception below.
			try {
				using (StreamReader sr = new StreamReader(fname)) {
					sdata = sr.ReadToEnd();
				}
			}
			catch (Exception e) {
				sdata = null;
				Debug.Log (e.Message);
			}

			if (sdata == null)
				throw new Exception("asset name");

			Debug.Log(sdata);
			XDocument doc;
			// DTD processing is prohibited and no resolver is set, so the descriptor cannot pull
			// in external entities.
			XmlReaderSettings settings = new XmlReaderSettings { ProhibitDtd = true, XmlResolver = null };
			using (XmlReader reader = XmlReader.Create(new StringReader(sdata), settings)) {
				doc = XDocument.Load(reader);
			}

			var uplevels = doc.Element ("updatelevels");
			if (uplevels == null) 
				throw new Exception ("XML: Invalid updatelevels");


			foreach (var uples in uplevels.Elements("updatelevel")) {

				if (uples.Attribute ("name") == null)
					throw new Exception ("XML: Invalid name of update");

				var levelnameslist = new System.Collections.Generic.List<String>();

				foreach (var nm in uples.Elements("level")) {
					if (nm.Attribute ("name") == null)
						throw new Exception ("XML: Invalid level name for update");

					levelnameslist.Add(nm.Attribute ("name").Value);
				}

				// A duplicate update name throws here, leaving _dict with only the entries read
				// before it.
				_dict.Add(uples.Attribute ("name").Value,levelnameslist);

			}

		}




	}

}
