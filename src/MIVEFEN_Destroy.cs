using UnityEngine;

namespace LanroTix
{
    // ----------------------------------------------------------------------
    /// MIVEFEN Destroy
    [AddComponentMenu("3Dception/3Dception Destroy")]
    public class MIVEFEN_Destroy : MonoBehaviour
    {
        /// <summary>
        /// Destroys the engine when this object goes away, but only if the chosen mode is
        /// OnDestroy.
        /// </summary>
        private void OnDestroy()
        {
            if(_destroyType == MIVEFENDestroy.OnDestroy)
            {
                TBEngine.destroy();
            }
        }
        
        /// <summary>
        /// Quit mode is the default, so the engine lasts across scene loads unless the mode is
        /// changed.
        /// </summary>
        private void OnApplicationQuit()
        {
            if(_destroyType == MIVEFENDestroy.OnApplicationQuit)
            {
                TBEngine.destroy();
            }
        }
        
        [SerializeField][HideInInspector]
        private MIVEFENDestroy _destroyType = MIVEFENDestroy.OnApplicationQuit;
        /// <summary>
        /// Takes effect only at the next OnDestroy or OnApplicationQuit, because the mode is read
        /// there.
        /// </summary>
        public MIVEFENDestroy destroyOn { get { return _destroyType; } set { _destroyType = value; } }
    }
}
