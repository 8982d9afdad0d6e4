using System;

// A field of the demo save data, kept as a string
[Serializable]
public class FieldDataDemo
{
	private string _value;

	public string SerializedValue {
		get { return _value; }
	}

	public void Deserialize(string serializedValue)
	{
		_value = serializedValue;
	}
}
