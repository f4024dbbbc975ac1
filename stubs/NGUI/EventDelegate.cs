// Stand-in for NGUI: EventDelegate, the serializable callback that buttons, toggles, bars and
// tweens run: a C# callback, or a behaviour's method by name with parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>An argument: a field or property read from obj, obj itself, or a plain value.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		object mValue;

		public Parameter(UnityEngine.Object obj, string field = null) { this.obj = obj; this.field = field; }
		public Parameter(object value) { mValue = value; }

		public object value
		{
			get
			{
				if (obj != null && !string.IsNullOrEmpty(this.field))
				{
					for (Type t = obj.GetType(); t != null; t = t.BaseType)
					{
						FieldInfo f = t.GetField(this.field, Members);
						if (f != null) return f.GetValue(obj);
						PropertyInfo p = t.GetProperty(this.field, Members);
						if (p != null) return p.GetValue(obj);
					}
					return null;
				}
				if (obj != null) return obj;
				return mValue;
			}
			set { mValue = value; }
		}
	}

	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;

	[NonSerialized] Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		if (call != null)
		{
			target = call.Target as MonoBehaviour;
			methodName = call.Method.Name;
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName, params Parameter[] parameters)
	{
		this.target = target;
		this.methodName = methodName;
		this.parameters = parameters;
	}

	/// <summary>Calls the callback, or the target's method by name (public or not) with the
	/// parameters' values; a copy made by Instantiate calls its own target. Nothing happens for a
	/// destroyed target. Exceptions go to the caller.</summary>
	public bool Execute()
	{
		if (!ReferenceEquals(target, null) && (target == null || mCallback == null || !ReferenceEquals(mCallback.Target, target)))
			return target != null && Invoke();
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	bool Invoke()
	{
		if (string.IsNullOrEmpty(methodName)) return false;
		int count = parameters != null ? parameters.Length : 0;
		MethodInfo method = null;
		for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(Members))
				if (m.Name == methodName && m.GetParameters().Length == count) { method = m; break; }
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName + " taking " + count + " argument(s)");
			return false;
		}
		ParameterInfo[] infos = method.GetParameters();
		object[] args = new object[count];
		for (int i = 0; i < count; i++)
		{
			object v = parameters[i] != null ? parameters[i].value : null;
			Type want = infos[i].ParameterType;
			if (v == null && want.IsValueType) v = Activator.CreateInstance(want);
			else if (v != null && !want.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, want);
			args[i] = v;
		}
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	/// <summary>Runs each delegate of the list in order (of the list as it is now).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null) d.Execute();
	}
}
