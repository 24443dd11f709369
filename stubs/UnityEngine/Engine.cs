// Stand-in for the Unity 4 engine's player loop. Engine is the one API Unity does not have: the host
// and the tests play frames, set the input and reset the one static world with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Behaviour> tickers = new List<Behaviour>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		// Plays one frame: time, input edges, Start, fixed steps (FixedUpdate, then physics), Update,
		// coroutines, animations and sounds, LateUpdate, then the end-of-frame destroys.
		public static void Frame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				CallAll(MonoBehaviour.Msg.FixedUpdate);
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.EndFixedSteps();
			CallAll(MonoBehaviour.Msg.Update);
			StepCoroutines();
			foreach (Behaviour ticker in tickers.ToArray())
			{
				if (ticker.isActiveAndEnabled)
					ticker.Tick();
			}
			CallAll(MonoBehaviour.Msg.LateUpdate);
			// Destroys requested during this loop, for example from OnDisable or OnDestroy, run in
			// further rounds within the same frame, at most 100 rounds; any still pending after
			// that wait for the end of the next frame.
			for (int guard = 0; pendingDestroys.Count > 0 && guard < 100; guard++)
			{
				Object[] pending = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object obj in pending)
					DestroyNow(obj);
			}
		}

		// Plays that much game time at 60 frames a second.
		public static void Run(float seconds)
		{
			// Frames are always exactly 1/60 second and the frame count is rounded, so Run(0.5f)
			// plays 30 frames and Run(0.01f) plays none.
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames; i++)
				Frame(1f / 60f);
		}

		// Destroys every object and resets time, input, platform, editor flag, render settings and physics.
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			}
			gameObjects.Clear();
			behaviours.Clear();
			tickers.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			RenderSettings.Reset();
			Physics.Reset();
		}

		public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }
		public static void SetMouseButton(int button, bool held) { Input.SetMouseButton(button, held); }
		public static void SetMousePosition(Vector3 screenPos) { Input.mousePos = screenPos; }
		public static void SetPlatform(RuntimePlatform platform) { Application.currentPlatform = platform; }
		public static void SetEditor(bool isEditor) { Application.editor = isEditor; }

		private static void RunStarts()
		{
			bool any = true;
			for (int guard = 0; any && guard < 10; guard++)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started || !mb.awoken || !mb.isActiveAndEnabled)
						continue;
					mb.started = true;
					any = true;
					mb.CallMessage(MonoBehaviour.Msg.Start);
				}
			}
		}

		private static void CallAll(MonoBehaviour.Msg msg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.HasMessage(msg) && mb.isActiveAndEnabled)
					mb.CallMessage(msg);
			}
		}

		private static void StepCoroutines()
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.done)
					continue;
				if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
				{
					coroutine.done = true;
					continue;
				}
				if (coroutine.startFrame == Time.frameCount)
					continue;
				coroutine.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void LogException(Exception e)
		{
			// Script exceptions are printed to standard output with an "Error: " prefix, not
			// passed through Debug.
			Console.WriteLine("Error: " + e);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
				throw new ArgumentException("Cannot add a component of type " + type.Name);
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = go;
			go.components.Add(component);
			if (component is MonoBehaviour)
				behaviours.Add((MonoBehaviour)component);
			else if (component is Animation || component is AudioSource)
				tickers.Add((Behaviour)component);
			return component;
		}

		// Awake (and OnEnable) once the script's object is active.
		internal static void Awaken(Component component)
		{
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy)
				return;
			mb.awoken = true;
			mb.CallMessage(MonoBehaviour.Msg.Awake);
			if (mb.isActiveAndEnabled)
				mb.CallMessage(MonoBehaviour.Msg.OnEnable);
		}

		// The object and its children that follow its activity (children inactive themselves are left out).
		private static void CollectFollowing(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children)
			{
				if (child.gameObject.activeSelf)
					CollectFollowing(child.gameObject, list);
			}
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool nowActive = go.activeInHierarchy;
			if (wasActive == nowActive)
				return;
			List<GameObject> list = new List<GameObject>();
			CollectFollowing(go, list);
			foreach (GameObject g in list)
			{
				foreach (Component component in g.components.ToArray())
				{
					MonoBehaviour mb = component as MonoBehaviour;
					if (mb == null || mb.destroyed || g.activeInHierarchy != nowActive)
						continue;
					if (nowActive)
					{
						if (!mb.awoken)
							Awaken(mb);
						else if (mb.enabled)
							mb.CallMessage(MonoBehaviour.Msg.OnEnable);
					}
					else if (mb.awoken && mb.enabled)
						mb.CallMessage(MonoBehaviour.Msg.OnDisable);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<GameObject> list = new List<GameObject>();
				CollectAll(go, list);
				foreach (GameObject g in list)
				{
					if (!g.activeInHierarchy)
						continue;
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && mb.enabled && !mb.destroyed)
							mb.CallMessage(MonoBehaviour.Msg.OnDisable);
					}
				}
				foreach (GameObject g in list)
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed)
							mb.CallMessage(MonoBehaviour.Msg.OnDestroy);
					}
				}
				go.transform.DetachForDestroy();
				foreach (GameObject g in list)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
						c.destroyed = true;
				}
				gameObjects.RemoveAll(g => g.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
				tickers.RemoveAll(b => b.destroyed);
			}
			else if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && mb.awoken)
				{
					if (mb.isActiveAndEnabled)
						mb.CallMessage(MonoBehaviour.Msg.OnDisable);
					mb.CallMessage(MonoBehaviour.Msg.OnDestroy);
				}
				component.destroyed = true;
				if (component.gameObject != null)
					component.gameObject.components.Remove(component);
				if (mb != null)
					behaviours.Remove(mb);
				else if (component is Behaviour)
					tickers.Remove((Behaviour)component);
			}
			else
				obj.destroyed = true;
		}

		private static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children)
				CollectAll(child.gameObject, list);
		}

		// Instantiate: copies a GameObject with its children and components; fields are copied as
		// Unity serializes them, references into the copied hierarchy point to the copies.
		internal static Object Clone(Object original)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject;
			if (sourceObject == null && original is Component)
				sourceObject = ((Component)original).gameObject;
			if (sourceObject == null)
				return original.CloneAsset();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneHierarchy(sourceObject, null, map, sources);
			root.name = sourceObject.name + "(Clone)";
			foreach (Component source in sources)
				CopyFields(source, map[source], map);
			root.transform.localPosition = sourceObject.transform.position;
			root.transform.localRotation = sourceObject.transform.rotation;
			root.transform.localScale = sourceObject.transform.localScale;

			List<GameObject> created = new List<GameObject>();
			CollectAll(root, created);
			foreach (GameObject g in created)
			{
				foreach (Component c in g.components.ToArray())
					Awaken(c);
			}
			return (Object)map[original];
		}

		private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActiveRaw(source.activeSelf);
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			sources.Add(source.transform);
			if (parent != null)
				copy.transform.AttachRaw(parent);
			foreach (Component component in source.components)
			{
				if (component is Transform || component.destroyed)
					continue;
				map[component] = CreateComponent(copy, component.GetType());
				sources.Add(component);
			}
			foreach (Transform child in source.transform.children)
				CloneHierarchy(child.gameObject, copy.transform, map, sources);
			return copy;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				// Every instance field down to Object is copied, private ones too, whether or not
				// it has SerializeField; Unity's Instantiate copies only the fields it serializes,
				// so an unmarked private field there keeps the value the new instance's own
				// constructor gave it.
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					object value;
					if (CopyValue(field.GetValue(source), field.FieldType, map, out value))
						field.SetValue(target, value);
				}
			}
		}

		private static bool CopyValue(object value, Type declared, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if (value == null)
				return !typeof(Delegate).IsAssignableFrom(declared);
			Type type = value.GetType();
			if (value is Object)
			{
				object mapped;
				if (map.TryGetValue(value, out mapped))
					copy = mapped;
				return true;
			}
			if (type.IsValueType || value is string)
				return true;
			if (type.IsArray)
			{
				Array array = (Array)value;
				Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					if (!CopyValue(array.GetValue(i), type.GetElementType(), map, out element))
						return false;
					newArray.SetValue(element, i);
				}
				copy = newArray;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList newList = (IList)Activator.CreateInstance(type);
				Type elementType = type.GetGenericArguments()[0];
				foreach (object item in list)
				{
					object element;
					if (!CopyValue(item, elementType, map, out element))
						return false;
					newList.Add(element);
				}
				copy = newList;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.FullName.StartsWith("System.") && !typeof(Delegate).IsAssignableFrom(type))
			{
				object existing;
				// An instance of a serializable class that several fields share gets one shared
				// copy through map; Unity 4 serializes such classes by value, so there each field
				// gets its own copy.
				if (map.TryGetValue(value, out existing))
				{
					copy = existing;
					return true;
				}
				object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				map[value] = instance;
				CopyFields(value, instance, map);
				copy = instance;
				return true;
			}
			return false;
		}
	}
}
