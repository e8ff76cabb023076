/*
 * Empty PropertyAttribute that tags Stanag's Wwise event-name string fields.
 */
using UnityEngine;

public class WwiseIDAttribute : PropertyAttribute 
{
}
