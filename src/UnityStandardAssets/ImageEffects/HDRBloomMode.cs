/*
 * Bloom HDR setting choices: automatic, forced on or forced off.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
  public enum HDRBloomMode
  {
    Auto = 0,
    On = 1,
    Off = 2,
  }
}
