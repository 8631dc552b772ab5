/*
 * Holds one row of attack-grid cells; fillRow appends width new cells.
 */
using System.Collections.Generic;

public class SpaceAtkRow
{
	public List<SpaceAttackData> col = new List<SpaceAttackData>();

	public void fillRow(int width)
	{
		for (int i = 0; i < width; i++)
		{
			col.Add(new SpaceAttackData());
		}
	}
}
