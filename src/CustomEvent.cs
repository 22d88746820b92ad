/*
 * Keeps named events in a static table. Each CustomEvent asset is keyed by its asset name, and
 * InitEvent registers the asset's serialized UnityEvent as a listener under that name. LoadEvents
 * loads the assets from the "events" bundle and initializes each one. Other code then raises or
 * subscribes to an event by name, either through the static methods or through the instance
 * shortcuts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode, System.Serializable]
[CreateAssetMenu(fileName = "CustomEvent", menuName = "LorriTro/CustomEvent", order = 0)]
public class CustomEvent : ScriptableObject {

	[SerializeField]
	UnityEvent _event;
	static Dictionary<string, CustomEvent> events = new Dictionary<string, CustomEvent>();
	/// <summary>
	/// Separate from events: AddListener creates an entry for any name, so a name can be invoked
	/// once something listens on it, even if no asset with that name was loaded.
	/// </summary>
	static Dictionary<string, UnityEvent> listenerMap = new Dictionary<string, UnityEvent>();

	public static Dictionary<string, CustomEvent> getEvents()
	{
		return events;
	}

	public static void LoadEvents() 
	{
		events = new Dictionary<string, CustomEvent>();
		var loadedEvents = AssetBundleManager.LoadAll<CustomEvent>("events");
		string names = string.Empty;
		foreach (var e in loadedEvents)
		{
			e.InitEvent();
			events[e.name] = e;
			names += e.name + "\n";
		}

		Debug.Log ("Events:" + "\n" + names);
	}

	public static void InvokeEvent(string name)
	{
		if (listenerMap.ContainsKey(name))
		{
				// An exception thrown by a listener is logged instead of being passed to the
				// caller.
				try {
					if (listenerMap[name] != null)
						listenerMap[name].Invoke ();
				} catch (Exception ex) {
						Debug.LogError(ex);
				}
		}
		else
		{

			Debug.LogError("Event with name " + name + " does not exist!");
		}
	}

	public static void AddListener(string name, UnityAction action)
	{
		if(!listenerMap.ContainsKey(name))
		{
			listenerMap.Add(name, new UnityEvent());
		}

		listenerMap[name].AddListener(action);
	}

	public static void RemoveListener(string name, UnityAction action)
	{
		if(listenerMap.ContainsKey(name))
		{
			listenerMap[name].RemoveListener(action);
		}
	}

	public void InitEvent ()
	{
		AddListener (name, () => {
			_event.Invoke ();
		});
	}

	public void InvokeEvent()
	{
		InvokeEvent(name);
	}

	public void AddListener(UnityAction listener)
	{
		AddListener(name, listener);
	}

	public void RemoveListener(UnityAction listener)
	{
		RemoveListener(name, listener);
	}

	public void Log(string message)
	{
		Debug.Log (message, this);
	}
}
