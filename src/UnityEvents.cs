/*
 * Empty UnityEvent subclasses with fixed argument types: int, bool, Vector2, squad, menu type,
 * village owner, and a bool with a Vector2.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityIntEvent : UnityEvent<int>
{
}

public class UnityBoolEvent : UnityEvent<bool>
{
}

public class UnityVector2Event : UnityEvent<Vector2>
{
}

public class UnitySquadScriptEvent : UnityEvent<SquadScript>
{
}

public class UnityMenuTypeEvent : UnityEvent<CanvasManager.MenuType>
{
}

public class UnityFlagStateEvent : UnityEvent<CaptureFlag.VillageOwner>
{
}

public class UnityBoolVector2Event : UnityEvent<bool, Vector2>
{
}
