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
		this.position = (SerializableVector3)position;
		this.rotation = (SerializableQuaternion)rotation;
	}

	public Vector3 Position 
	{ 
		get
		{ 
			return (Vector3)this.position;
		}
	}

	public Quaternion Rotation 
	{ 
		get
		{ 
			return (Quaternion)this.rotation;
		}
	}
}
