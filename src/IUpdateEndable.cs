/*
 * Extends IUpdate with setting and clearing an end callback that receives the implementer itself.
 */
using System;

public interface IUpdateEndable : IUpdate {
    void SetActionOnEnd(System.Action<IUpdateEndable> onEnd);
    void ClearOnEndAction();
}
