/*
 * Holds a relocation vector, a time and an ease type name, each a serialized private field exposed
 * through a get/set property.
 */
using System;
using UnityEngine;

/// <summary>
/// S cam.
/// </summary>
[Serializable]
public struct SCamParams {
	[SerializeField]
	private Vector3 _relocation;

	public Vector3 Relocation {
		get {
			return _relocation;
		}
		set {
			_relocation = value;
		}
	}

	[SerializeField]
	private float _time;

	public float Time {
		get {
			return _time;
		}
		set {
			_time = value;
		}
	}

	[SerializeField]
	private string _easeType;
	public string EaseType {
		get {
			return _easeType;
		}
		set {
			_easeType = value;
		}
	}

}
