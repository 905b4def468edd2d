/*
 * Exposes the native room manager as static methods. Each method checks Application.platform on
 * every call and forwards to one of two private binding classes with matching signatures. On iOS
 * the calls go to _TBRoom_I, which binds to symbols linked into the app through "__Internal"; on
 * every other platform they go to _TBRoom_O, which loads the named native library. Rooms are
 * identified by integer ids that the caller supplies. setRoomCentre is the only method that
 * converts its arguments, turning Unity vectors into TBVector before crossing into native code.
 */
using UnityEngine;

namespace LanroTix
{
	public class TBRoom
	{
		public static void init()
		{
			// The platform is read on every call rather than cached, so each wrapper needs no
			// static setup and picks its binding at the moment it runs.
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.init();
			}
			else
			{
				_TBRoom_O.init();
			}
		}
		
		/// <summary>
		/// The id is passed on unchanged. This class keeps no record of which ids were added, so
		/// duplicate or unknown ids are left entirely to the native side.
		/// </summary>
		public static void addRoom(int iRoomId)
		{
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.addRoom(iRoomId);
			}
			else
			{
				_TBRoom_O.addRoom(iRoomId);
			}
		}
		
		public static void removeRoom(int iRoomId)
		{
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.removeRoom(iRoomId);
			}
			else
			{
				_TBRoom_O.removeRoom(iRoomId);
			}
		}
		
		public static void setRoomCentre(int iRoomId, Vector3 CentrePosition, Vector3 ForwardVector, Vector3 UpVector, Vector3 Scale)
		{
			// Conversion happens before the platform branch, so both bindings receive the same
			// TBVector values.
			TBVector vCentrePosition = Utils.convertVector(CentrePosition);
			TBVector vForwardVector = Utils.convertVector(ForwardVector);
			TBVector vUpVector = Utils.convertVector(UpVector);
			TBVector vScale = Utils.convertVector(Scale);

			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.setRoomCentre(iRoomId, vCentrePosition, vForwardVector, vUpVector, vScale);
			}
			else
			{
				_TBRoom_O.setRoomCentre(iRoomId, vCentrePosition, vForwardVector, vUpVector, vScale);
			}
		}
		
		public static void setRoomProperties(int iRoomId, TBRoomProperties RoomProperties)
		{
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.setRoomProperties(iRoomId, RoomProperties);
			}
			else
			{
				_TBRoom_O.setRoomProperties(iRoomId, RoomProperties);
			}
		}
		
		/// <summary>
		/// The size is forwarded without any range check on this side.
		/// </summary>
		public static void setRoomDiffuseZone(int iRoomId, float fDiffuseZoneSize)
		{
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.setRoomDiffuseZone(iRoomId, fDiffuseZoneSize);
			}
			else
			{
				_TBRoom_O.setRoomDiffuseZone(iRoomId, fDiffuseZoneSize);
			}
		}
		
		/// <summary>
		/// Takes no arguments, so any room data the native update uses must already have been sent
		/// through the methods above.
		/// </summary>
		public static void update()
		{
			if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				_TBRoom_I.update();
			}
			else
			{
				_TBRoom_O.update();
			}
		}
		
		#region _TBRoom_O
		/// <summary>
		/// Binding for every platform other than iOS. Each extern declares an EntryPoint, so the C#
		/// name with a trailing underscore maps to the exported symbol without it, leaving the
		/// plain names free for the public wrappers.
		/// </summary>
		private class _TBRoom_O
		{
			/// <summary>
			/// The platform's native loader resolves the library by this name, so the plug-in must
			/// be findable under it at runtime.
			/// </summary>
			const string DLL_NAME = "mivefen_3Dception";
		
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_init")]
			extern static private void TBRoomMan_init_();
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_addRoom")]
			extern static private void TBRoomMan_addRoom_(int iRoomId);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_removeRoom")]
			extern static private void TBRoomMan_removeRoom_(int iRoomId);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_setRoomCentre")]
			extern static private void TBRoomMan_setRoomCentre_(int iRoomId, TBVector CentrePosition, TBVector ForwardVector, TBVector UpVector, TBVector Scale);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_setRoomProperties")]
			extern static private void TBRoomMan_setRoomProperties_(int iRoomId, TBRoomProperties RoomProperties);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_setRoomDiffuseZone")]
			extern static private void TBRoomMan_setRoomDiffuseZone_(int iRoomId, float fDiffuseZoneSize);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "TBRoomMan_update")]
			extern static private void TBRoomMan_update_();

			public static void init()
			{
				TBRoomMan_init_();
			}
			
			public static void addRoom(int iRoomId)
			{
				TBRoomMan_addRoom_(iRoomId);
			}
			
			public static void removeRoom(int iRoomId)
			{
				TBRoomMan_removeRoom_(iRoomId);
			}
			
			/// <summary>
			/// Receives TBVector values that are already converted; the Vector3 conversion happens
			/// only in the outer setRoomCentre.
			/// </summary>
			public static void setRoomCentre(int iRoomId, TBVector CentrePosition, TBVector ForwardVector, TBVector UpVector, TBVector Scale)
			{
				TBRoomMan_setRoomCentre_(iRoomId, CentrePosition, ForwardVector, UpVector, Scale);
			}
			
			public static void setRoomProperties(int iRoomId, TBRoomProperties RoomProperties)
			{
				TBRoomMan_setRoomProperties_(iRoomId, RoomProperties);
			}
			
			public static void setRoomDiffuseZone(int iRoomId, float fDiffuseZoneSize)
			{
				TBRoomMan_setRoomDiffuseZone_(iRoomId, fDiffuseZoneSize);
			}
			
			public static void update()
			{
				TBRoomMan_update_();
			}
		}
		#endregion
		
		#region _TBRoom_I
		/// <summary>
		/// iOS binding. Here the extern names match the exported symbols directly, and the public
		/// wrappers differ from them by the TBRoomMan_ prefix, so no EntryPoint is needed.
		/// </summary>
		private class _TBRoom_I
		{
			/// <summary>
			/// "__Internal" makes the runtime resolve these symbols from the app binary itself,
			/// where iOS native plug-ins are statically linked.
			/// </summary>
			const string DLL_NAME = "__Internal";
		
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_init();
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_addRoom(int iRoomId);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_removeRoom(int iRoomId);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_setRoomCentre(int iRoomId, TBVector CentrePosition, TBVector ForwardVector, TBVector UpVector, TBVector Scale);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_setRoomProperties(int iRoomId, TBRoomProperties RoomProperties);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_setRoomDiffuseZone(int iRoomId, float fDiffuseZoneSize);
			
			[System.Runtime.InteropServices.DllImport(DLL_NAME)]
			extern static private void TBRoomMan_update();

			public static void init()
			{
				TBRoomMan_init();
			}
			
			public static void addRoom(int iRoomId)
			{
				TBRoomMan_addRoom(iRoomId);
			}
			
			public static void removeRoom(int iRoomId)
			{
				TBRoomMan_removeRoom(iRoomId);
			}
			
			public static void setRoomCentre(int iRoomId, TBVector CentrePosition, TBVector ForwardVector, TBVector UpVector, TBVector Scale)
			{
				TBRoomMan_setRoomCentre(iRoomId, CentrePosition, ForwardVector, UpVector, Scale);
			}
			
			public static void setRoomProperties(int iRoomId, TBRoomProperties RoomProperties)
			{
				TBRoomMan_setRoomProperties(iRoomId, RoomProperties);
			}
			
			public static void setRoomDiffuseZone(int iRoomId, float fDiffuseZoneSize)
			{
				TBRoomMan_setRoomDiffuseZone(iRoomId, fDiffuseZoneSize);
			}
			
			public static void update()
			{
				TBRoomMan_update();
			}
		}
		#endregion		
	};
}
