/*
 * Fixes the command parameter type to object and passes the action and the optional enabled check
 * straight to the generic base.
 */
using System;

namespace selmeRex.Core.Particle.Commands;
public class ActionCommand : GenericActionCommand<object>
{
    public ActionCommand() { }

    public ActionCommand(Action<object> action) : base(action) { }

    public ActionCommand(Action<object> action, Func<object, bool> isEnabled) : base(action, isEnabled) { }
}
