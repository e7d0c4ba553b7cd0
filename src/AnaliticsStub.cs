/// <summary>
/// No-op provider returned while analytics is off, so callers can log without checking.
/// </summary>
public class AnaliticsStub : IAnaliticProvider {

  public AnaliticsStub() {}

  public void LogEvent(string category, string action, string label, long value) {}

  public void LogScreen(string screen) {}

  public void LogTiming(string timingCategory, long timingInterval, 
                        string timingName, string timingLabel) {}
}
