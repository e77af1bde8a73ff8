/*
 * An empty PropertyAttribute marker that adds no data or behaviour of its own.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute
{
}
