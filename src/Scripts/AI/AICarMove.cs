/*
 * Lists three AI car move types: rotate, follow and wander.
 */
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

internal enum AICarMoveType
{
    AICarMoveTypeRotate,
    AICarMoveTypeFollow,
    AICarMoveTypeWander
}
