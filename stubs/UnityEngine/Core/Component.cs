// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject; a
// Behaviour can be enabled and gets the life-cycle calls; a MonoBehaviour runs coroutines.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;
		internal bool awoken, started;

		internal virtual void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner?.name; } set { if (owner != null) owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (gameObject != null && gameObject.activeInHierarchy && awoken && !destroyed)
					StandIn.Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			return StandIn.Scheduler.Start(this, routine);
		}
		public Coroutine StartCoroutine(string methodName)
		{
			var m = StandIn.Engine.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine routine) { StandIn.Scheduler.Stop(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { StandIn.Scheduler.Stop(this, c => c.Runs(routine)); }
		public void StopCoroutine(string methodName) { StandIn.Scheduler.Stop(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { StandIn.Scheduler.Stop(this, c => true); }

		public void Invoke(string methodName, float time)
		{
			Coroutine c = StartCoroutine(InvokeLater(methodName, time));
			if (c != null) c.invokedName = methodName;
		}
		IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			StandIn.Engine.Call(this, methodName);
		}
		public bool IsInvoking(string methodName) { return StandIn.Scheduler.Any(this, c => c.invokedName == methodName); }
		public void CancelInvoke() { StandIn.Scheduler.Stop(this, c => c.invokedName != null); }
		public void CancelInvoke(string methodName) { StandIn.Scheduler.Stop(this, c => c.invokedName == methodName); }
	}
}
