/*
 * Defines two team values, YELLOW and BLUE, in that order.
 */
using UnityEngine;

public enum Team
{
    YELLOW, BLUE
}
