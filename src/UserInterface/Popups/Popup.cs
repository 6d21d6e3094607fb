using UnityEngine;
using Tortavel.ToolKit;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.API.ADS;
using Tortavel.ToolKit.UserInterface;

namespace Tortavel.Kubiko.UserInterface.Popups {
	public class Popup : UIElementsGroup {
		protected bool _skippable;
		
		public override float Show () {
			return base.Show ();
		}
		
		public override float Hide () {
			return base.Hide ();
		}

		/// <summary>
		/// Remove references to action delegates
		/// </summary>
		protected virtual void ClearHandlers () {

		}

		/// <summary>
		/// Return "true" if the AndroidBackButton event needs to be treated here,
		/// false if you want to leave it for other classes
		/// </summary>
		public virtual bool HandleAndroidBackButton () {
			return false;
		}

		/**
		 * Utils
		 */
		protected void SendConfirmEvent () {
		}

		protected void SendCancelEvent () {
		}

		public bool Skippable {
			get { return _skippable; }
		}
	}
}
