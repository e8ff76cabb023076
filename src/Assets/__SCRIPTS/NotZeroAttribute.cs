/*
 * Empty PropertyAttribute with no fields or logic of its own.
 */
using UnityEngine;

public class NotZeroAttribute : PropertyAttribute {
}
