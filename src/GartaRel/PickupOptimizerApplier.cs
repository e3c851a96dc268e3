/*
 * Declares a MonoBehaviour component that has no fields or methods.
 */
using UnityEngine;

namespace GartaRel
{
  public class PickupOptimizerApplier : MonoBehaviour
  {
    
  }
}
