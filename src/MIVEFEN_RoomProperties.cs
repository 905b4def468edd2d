using UnityEngine;

namespace LanroTix
{
    // ----------------------------------------------------------------------
    /// MIVEFEN Room Properties
    public class MIVEFEN_RoomProperties : MonoBehaviour
    {
        /// <summary>
        /// The room is registered under this component's instance id, the id that sources read
        /// from it, and takes its box from the transform.
        /// </summary>
        private void Awake()
        {
            TBRoom.addRoom(GetInstanceID());
            TBRoom.setRoomCentre(GetInstanceID(), transform.position, transform.forward, transform.up, transform.localScale);
            TBRoomProperties properties;
            properties.preset = _preset;
            TBRoom.setRoomProperties(GetInstanceID(), properties);
        }

        private void OnDestroy()
        {
            TBRoom.removeRoom(GetInstanceID());
        }

        [SerializeField]
        private TBRoomPresets _preset = TBRoomPresets.Default;
    }
}
