// Stand-in for the Unity 4 engine's UnityEngine.GameObject: a live object of the one static world
// (see Engine), holding a Transform and the other components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool dontDestroyOnLoad;
		[NonSerialized] private Transform ownTransform;
		[NonSerialized] private bool selfActive = true;
		[NonSerialized] private int objectLayer;
		[NonSerialized] private string objectTag = "Untagged";

		private static readonly Dictionary<string, Dictionary<Type, MethodInfo>> receivers = new Dictionary<string, Dictionary<Type, MethodInfo>>();

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			Engine.gameObjects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public int layer
		{
			get { return objectLayer; }
			// Any int is stored; Unity logs an error for a layer outside 0 to 31.
			set { objectLayer = value; }
		}

		public string tag
		{
			get { return objectTag; }
			// Any string is stored; Unity throws when the tag is not defined in the project's tag
			// list.
			set { objectTag = value; }
		}

		// Unity 4: `active` reads and writes the object's own flag.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parent)
				{
					if (!t.owner.selfActive)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (selfActive == value || destroyed)
				return;
			bool wasActive = activeInHierarchy;
			selfActive = value;
			Engine.ActivationChanged(this, wasActive);
		}

		internal void SetActiveRaw(bool value)
		{
			selfActive = value;
		}

		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			for (int i = 0; i < ownTransform.childCount; i++)
				ownTransform.GetChild(i).gameObject.SetActiveRecursively(state);
		}

		public T GetComponent<T>() where T : Component
		{
			for (int i = 0; i < components.Count; i++)
			{
				T c = components[i] as T;
				if (c != null && !c.destroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < components.Count; i++)
			{
				if (type.IsInstanceOfType(components[i]) && !components[i].destroyed)
					return components[i];
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			for (int i = 0; i < components.Count; i++)
			{
				T c = components[i] as T;
				if (c != null && !c.destroyed)
					list.Add(c);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(GetComponents<T>());
			for (int i = 0; i < ownTransform.childCount; i++)
				ownTransform.GetChild(i).gameObject.CollectInChildren(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = Engine.CreateComponent(this, componentType);
			Engine.Awaken(component);
			return component;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// Calls the named method (public or private) on every script of the object; a method
		// without parameters gets no argument.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!destroyed && activeInHierarchy)
			{
				Component[] snapshot = components.ToArray();
				foreach (Component component in snapshot)
				{
					MonoBehaviour mb = component as MonoBehaviour;
					if (mb == null || mb.destroyed)
						continue;
					MethodInfo method = FindReceiver(mb.GetType(), methodName, value);
					if (method == null)
						continue;
					received = true;
					try
					{
						method.Invoke(mb, method.GetParameters().Length == 0 ? null : new object[] { value });
					}
					catch (TargetInvocationException e)
					{
						Engine.LogException(e.InnerException);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		private static MethodInfo FindReceiver(Type type, string methodName, object value)
		{
			Dictionary<Type, MethodInfo> byType;
			if (!receivers.TryGetValue(methodName, out byType))
			{
				byType = new Dictionary<Type, MethodInfo>();
				receivers[methodName] = byType;
			}
			MethodInfo method;
			if (byType.TryGetValue(type, out method) && (method == null || Accepts(method, value)))
				return method;
			method = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == methodName && Accepts(m, value))
					{
						method = m;
						break;
					}
				}
			}
			byType[type] = method;
			return method;
		}

		private static bool Accepts(MethodInfo method, object value)
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 0)
				return true;
			if (parameters.Length != 1)
				return false;
			Type p = parameters[0].ParameterType;
			return value == null ? !p.IsValueType : p.IsInstanceOfType(value);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.gameObjects)
			{
				if (go.destroyed || go.name != path[0] || !go.activeInHierarchy)
					continue;
				if (path.Length == 1)
				{
					if (name.StartsWith("/") && go.transform.parent != null)
						continue;
					return go;
				}
				Transform found = go.transform.Find(name.TrimStart('/').Substring(path[0].Length + 1));
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}
	}
}
