/*
 * Hands out one reused TPCCommand per command type. All six are created once in the constructor,
 * and each request overwrites the value and clamps it. A caller always gets the same shared
 * instance for a given type, so a value read later reflects the latest CreateCommand call for that
 * type.
 */
using UnityEngine;

public class TPCCommandSender {
    #region Private Variables
    private TPCCommand forwardCommand;
    private TPCCommand upCommand;
    private TPCCommand strafeCommand;
    private TPCCommand turnCommand;
    private TPCCommand jumpCommand;
    private TPCCommand hitCommand;
    #endregion

    #region Constructor
    public TPCCommandSender() {
        forwardCommand = new TPCCommand(TPCCommandType.forward, 0);
        upCommand = new TPCCommand(TPCCommandType.up, 0);
        strafeCommand = new TPCCommand(TPCCommandType.strafe, 0);
        turnCommand = new TPCCommand(TPCCommandType.turn, 0);
        jumpCommand = new TPCCommand(TPCCommandType.jump, 0);
        hitCommand = new TPCCommand(TPCCommandType.hit, 0);
    }
    #endregion
    #region Public API
    /// <summary>
    /// Returns the cached instance, not a new one, despite the name, so a caller holding an earlier
    /// result sees its value change.
    /// </summary>
    public TPCCommand CreateCommand(TPCCommandType type, float value)
    {
        TPCCommand command = null;
        switch (type)
        {
            case TPCCommandType.forward:
                command = forwardCommand;
                break;
            case TPCCommandType.turn:
                command = turnCommand;
                break;
            case TPCCommandType.up:
                command = upCommand;
                break;
            case TPCCommandType.strafe:
                command = strafeCommand;
                break;
            case TPCCommandType.hit:
                command = hitCommand;
                break;
            case TPCCommandType.jump:
                command = jumpCommand;
                break;
        }
        // Clamped to [-1, 1]: for example, 2.5 becomes 1 and -0.3 stays -0.3.
        command.value = Mathf.Clamp(value, -1f, 1f);
        return command;
    }
    #endregion
    #region Private API
    #endregion
}
