/*
 * Holds one input: its command type and a numeric value.
 */
using UnityEngine;

public class TPCCommand {
    public TPCCommandType type;
    public float value;

    public TPCCommand(TPCCommandType type, float value) {
        this.type = type;
        this.value = value;
    }

}
