/// <summary>
/// Animations of the general's skin; each is played by its name in every part's controller.
/// </summary>
public enum GeneralAnimation { Idle, Run, IdleBall }
