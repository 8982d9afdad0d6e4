/*
 * Stores a position and rotation as serializable wrappers, converting from Unity's Vector3 and
 * Quaternion on construction and back when read.
 */
using UnityEngine;

[System.Serializable]
public class TransformPair
{
	[SerializeField]
	private SerializableVector3 position;
	[SerializeField]
	private SerializableQuaternion rotation;

	public TransformPair(Vector3 position, Quaternion rotation)
	{
		this.position = position;
		this.rotation = rotation;
	}

	public Vector3 Position 
	{ 
		get
		{ 
			return this.position;
		}
	}

	public Quaternion Rotation 
	{ 
		get
		{ 
			return this.rotation;
		}
	}
}
