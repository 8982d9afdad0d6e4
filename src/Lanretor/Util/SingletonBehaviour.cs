using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// A behaviour of which one instance lives: the first is kept as Instance, a later one is destroyed
	/// </summary>
	public abstract class SingletonBehaviour<T> : BaseBehaviour where T : SingletonBehaviour<T>
	{
		private static T _instance;

		public static T Instance {
			get {
				return _instance;
			}
		}

		protected void Awake ()
		{
			if (_instance != null && _instance != this) {
				Destroy(gameObject);
				return;
			}

			_instance = (T)this;
			SingleAwake();
		}

		// Called once, from the Awake of the instance that is kept
		protected virtual void SingleAwake ()
		{
		}
	}
}
