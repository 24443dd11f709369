// Stand-in for the Unity 4 engine's UnityEngine.MonoBehaviour: the base of the game's scripts. The
// engine calls their message methods (Awake, Start, Update, ...) by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal enum Msg { Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, Count }

		private static readonly Dictionary<Type, MethodInfo[]> messageTable = new Dictionary<Type, MethodInfo[]>();

		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
		[NonSerialized] private MethodInfo[] messages;
		[NonSerialized] private Action[] handlers;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Nothing here checks whether the behaviour or its game object is active. Unity
			// refuses to start a coroutine on an inactive game object and logs an error.
			Coroutine coroutine = new Coroutine(this, routine);
			coroutine.Step();
			if (!coroutine.done)
				Engine.coroutines.Add(coroutine);
			return coroutine;
		}

		internal bool HasMessage(Msg msg)
		{
			if (messages == null)
				messages = GetMessages(GetType());
			return messages[(int)msg] != null;
		}

		// Calls the message method if the script defines it; exceptions are logged, as Unity does.
		internal void CallMessage(Msg msg)
		{
			if (!HasMessage(msg))
				return;
			MethodInfo method = messages[(int)msg];
			try
			{
				if (method.ReturnType == typeof(IEnumerator))
				{
					StartCoroutine((IEnumerator)method.Invoke(this, null));
					return;
				}
				if (handlers == null)
					handlers = new Action[(int)Msg.Count];
				Action handler = handlers[(int)msg];
				if (handler == null)
				{
					handler = (Action)Delegate.CreateDelegate(typeof(Action), this, method);
					handlers[(int)msg] = handler;
				}
				handler();
			}
			catch (Exception e)
			{
				Engine.LogException(e);
			}
		}

		private static MethodInfo[] GetMessages(Type type)
		{
			MethodInfo[] table;
			if (messageTable.TryGetValue(type, out table))
				return table;
			table = new MethodInfo[(int)Msg.Count];
			for (int i = 0; i < (int)Msg.Count; i++)
			{
				string messageName = ((Msg)i).ToString();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo method = t.GetMethod(messageName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null)
					{
						table[i] = method;
						break;
					}
				}
			}
			messageTable[type] = table;
			return table;
		}
	}
}
