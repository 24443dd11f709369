// Stand-in for the Unity 4 engine's UnityEngine.Object: base of every engine object, with Unity's
// "fake null" (a destroyed object equals null and is false as a bool) and the object statics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyPending;
		[NonSerialized] private string objectName = "";
		[NonSerialized] private HideFlags flags;

		public virtual string name
		{
			// The name can still be read after the object is destroyed. In Unity, reading the name
			// of a destroyed object throws a MissingReferenceException.
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags
		{
			get { return flags; }
			set { flags = value; }
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other is Object)
				return this == (Object)other;
			return other == null && !this;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		// Active game objects, or the components of that type (or a subtype) on active game objects.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			List<GameObject> all = Engine.gameObjects;
			bool wantsObject = type == typeof(GameObject) || type == typeof(Object);
			bool wantsComponent = typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (wantsObject)
					list.Add(go);
				if (wantsComponent)
				{
					List<Component> components = go.components;
					for (int j = 0; j < components.Count; j++)
					{
						if (!components[j].destroyed && type.IsInstanceOfType(components[j]))
							list.Add(components[j]);
					}
				}
			}
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				result.SetValue(list[i], i);
			return (Object[])result;
		}

		public static void Destroy(Object obj)
		{
			if (!obj || obj.destroyPending)
				return;
			obj.destroyPending = true;
			Engine.pendingDestroys.Add(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null && obj is Component)
				go = ((Component)obj).gameObject;
			if (go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		// Used for assets (Material, Mesh, ...) by Instantiate.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			copy.destroyPending = false;
			copy.name = name + "(Clone)";
			return copy;
		}
	}
}
