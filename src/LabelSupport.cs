/*
 * Adds no behaviour: a component with no fields or methods.
 */
using UnityEngine;

public class LabelSupport : MonoBehaviour
{
}
