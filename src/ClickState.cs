/// <summary>
/// Phase of a tap passed to IClickable.OnClick. EndSingle is a release that was a plain tap.
/// </summary>
public enum ClickState
{
    Start,
    End,
    EndSingle
}
