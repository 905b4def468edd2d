/*
 * Sends the serialized world scale and speed of sound to the engine in Awake. Changing
 * speedOfSound at runtime resends it at once, while changing worldScale only updates the field,
 * which reaches the engine on a later Awake.
 */
using UnityEngine;

namespace LanroTix
{
    // ----------------------------------------------------------------------
	public class MIVEFEN_Environment : MonoBehaviour 
	{
		// Use this for initialization
		private void Awake() 
        {
            TBEngine.setWorldScale( _worldScale );
            TBEngine.setSpeedOfSound( _speedOfSound );
		}
		
		// Use this for initialization
		private void Start() 
        {
		
		}
		
		// Update is called once per frame
		private void Update() 
        {

		}
        
        [SerializeField][HideInInspector]
        private float _worldScale = 1.0f;
        [SerializeField][HideInInspector]
        private float _speedOfSound = 340.29f;
        
        public float worldScale                  	{ get { return _worldScale; } set { _worldScale = value;} }
        public float speedOfSound  	{ get { return _speedOfSound; } set { _speedOfSound = value; TBEngine.setSpeedOfSound( _speedOfSound); } }
        
    };
};
