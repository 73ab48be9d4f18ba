/*
 * Reuses copies of a template component. Put hides a copy and stores it, and GetFree returns the
 * copy stored most recently, or clones the template when none are stored.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameObjectPool<T> where T : Component
{
	public T TemplateComp;
	private LinkedList<T> freeList = new LinkedList<T>();

	public GameObjectPool(T tmpl) {
		TemplateComp = tmpl;
	}

	public T GetFree() {
		if (freeList.Count > 0) {
			T comp = freeList.Last.Value;
			freeList.RemoveLast();
			// A reused copy comes back still inactive, so the caller must activate it.
			return comp;
		}
		else {
			GameObject go = GameObject.Instantiate(TemplateComp.gameObject);
			go.name = TemplateComp.name;
			return go.GetComponent<T>();
		}
	}

	public void Put(T comp) {
		comp.gameObject.SetActive(false);
		freeList.AddLast(comp);
	}
}
