/// <summary>
/// Local licence record whose strings all start empty and whose state is stored as a LicenseState
/// int, starting at NO_LICENCE.
/// </summary>
public class LicenceData
{
  public string activationCode;
  public int licenceState;
  public string hardwareId;
  public string lastCheck;
  public string licenceKey;
  public string nextCheck;
  public string schemeId;

  public LicenceData()
  {
    activationCode = string.Empty;
    licenceState = (int)LicenseState.NO_LICENCE;
    hardwareId = string.Empty;
    lastCheck = string.Empty;
    licenceKey = string.Empty;
    nextCheck = string.Empty;
    schemeId = string.Empty;
  }
}
