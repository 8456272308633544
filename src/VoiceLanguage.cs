/// <summary>
/// The language a squad's voice lines are in. RuOrUa is picked per squad as Ru or Ua.
/// </summary>
public enum VoiceLanguage
{
    Fr,
    Ru,
    Ua,
    RuOrUa,
    En
}
