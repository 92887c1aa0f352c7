// Stand-in for the Unity engine's UI (UnityEngine.UI), event system (UnityEngine.EventSystems),
// events (UnityEngine.Events) and scene manager (UnityEngine.SceneManagement): the members the
// game's scripts use. Pointer events reach the handlers through Engine.Pointer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Text : Graphic {
		public string text;
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}
}

namespace UnityEngine {
	public class Canvas : Behaviour {
		public float scaleFactor = 1;
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData { }

	public class PointerEventData : BaseEventData {
		public Vector2 position;
		public Vector2 delta;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public enum EventTriggerType { PointerDown, PointerUp, PointerClick, Drag }

	/// <summary>Passes each pointer event it receives to its entries for that event.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler {
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry {
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData data) {
			foreach (Entry e in triggers.Where(e => e.eventID == id).ToList()) e.callback.Invoke(data);
		}
		public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
		/// <summary>The scene's own root objects, not those kept by DontDestroyOnLoad.</summary>
		public GameObject[] GetRootGameObjects() {
			// Every Scene value returns the same roots, whatever its buildIndex; Unity's returns
			// the roots of that scene only.
			return Engine.objects.Where(g => g.transform.parent == null && !g.keep && !g.destroyed).ToArray();
		}
	}

	public static class SceneManager {
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() {
			int i = Engine.loadedLevel;
			return new Scene { buildIndex = i, name = i < Engine.scenes.Count ? Engine.scenes[i].Key : "" };
		}

		internal static void Loaded(Scene scene) { if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single); }
		internal static void Reset() { sceneLoaded = null; }
	}
}
