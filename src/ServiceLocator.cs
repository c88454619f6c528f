/*
 * Holds one service object per declared type in a dictionary. Register adds to whichever instance
 * it is called on, but the static Resolve reads only the instance last passed to
 * SetSingletonInstance, so that call must come first or Resolve fails with a
 * NullReferenceException. Both methods take one static lock that every instance shares.
 */
namespace Fenrario.Trinity.Common
{
	using System;
	using System.Collections.Generic;

	/// <summary/>
	public class ServiceLocator
	{
		#region Fields

		private static readonly object syncLock = new object();

		private static ServiceLocator locatorInstance;

		private readonly Dictionary<Type, object> serviceRegister;

		#endregion

		#region Constructors

		/// <summary/>
		public ServiceLocator()
		{
			this.serviceRegister = new Dictionary<Type, object>();
		}

		#endregion

		#region Methods

		/// <summary/>
		public static void SetSingletonInstance(ServiceLocator serviceLocator)
		{
			locatorInstance = serviceLocator;
		}

		/// <summary/>
		public void Register<T>(T serviceInstance)
		{
			lock (syncLock)
			{
				var type = typeof(T);

				// The key is the compile-time T, not the object's runtime type: Register<IFoo>(x)
				// and Register<Foo>(x) make two entries, while a second Register<IFoo> throws.
				if (serviceRegister.ContainsKey(type))
				{
					throw new ApplicationException(string.Format(
								"An instance of type '{0}' is already registered for type '{1}'", serviceRegister[type].GetType().AssemblyQualifiedName, type));
				}

				serviceRegister.Add(type, serviceInstance);
			}
		}

		/// <summary/>
		public static T Resolve<T>()
		{
			lock (syncLock)
			{
				object serviceInstance;
				var type = typeof(T);

				if (locatorInstance.serviceRegister.TryGetValue(type, out serviceInstance))
				{
					return (T)serviceInstance;
				}
				throw new ApplicationException(string.Format("No instance is registered for type '{0}'. Unable to resolve the service.", type));
			}
		}

		#endregion
	}
}
