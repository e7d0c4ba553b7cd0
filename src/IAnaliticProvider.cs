public interface IAnaliticProvider {

  void LogEvent(string category, string action, string label, long value);

  void LogScreen(string screen);

  void LogTiming(string timingCategory, long timingInterval, 
                 string timingName, string timingLabel);
}
