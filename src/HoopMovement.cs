/*
 * Holds a movement pattern as a digit string, decoded into Position values on each request.
 */
using System.Collections.Generic;

[System.Serializable]
public class HoopMovement
{
    public string key;
    public string code;

	private List<Position> _pattern = new List<Position>();

    public List<Position> GetPattern()
    {
        Decode();
        return _pattern;
    }

    void Decode()
    {
        _pattern.Clear();
        
        foreach (char c in code.ToCharArray ())
        {
            // "213" yields positions 2, 1, 3; a non-digit character makes int.Parse throw.
            _pattern.Add ((Position)int.Parse(c.ToString()));
        }
    }
}
