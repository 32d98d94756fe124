/*
 * An empty component with no behavior, because its Unity callbacks do nothing.
 */
using UnityEngine;

public class Notificacoes : MonoBehaviour{
	public Notificacoes(){ }

	void Start () {

	}
	void Awake()
	{
	}

	void Update () {
	}

}
