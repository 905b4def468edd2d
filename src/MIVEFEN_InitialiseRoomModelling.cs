/*
 * Initialises room modelling in Awake; the global listener's FixedUpdate then updates it on every
 * physics step.
 */
using UnityEngine;

namespace LanroTix
{
  // ----------------------------------------------------------------------
  /// MIVEFEN Initialise Room Modelling
    [AddComponentMenu("3Dception/3Dception Initialise Room Modelling")]
  public class MIVEFEN_InitialiseRoomModelling : MonoBehaviour 
  {

      private void Awake() 
      {
          TBRoom.init();
      }
  };
};
