/*
 * Reads text line by line with StringReader and turns each line into a CsvRow kept in order. Rows
 * are split before fields are parsed, so a quoted value cannot span lines. Empty text gives zero
 * rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CsvData : IEnumerable<CsvRow>
{
	public CsvData(string textData)
	{
		using (StringReader reader = new StringReader(textData))
		{
			this.csvRowList = new List<CsvRow>();
			string textRow = reader.ReadLine();
			while (textRow != null)
			{
				this.csvRowList.Add(new CsvRow(textRow));
				textRow = reader.ReadLine();
			}
		}
	}

	private List<CsvRow> csvRowList;

	public int Count
	{
		get { return this.csvRowList.Count; }
	}

	public CsvRow this[int index]
	{
		get { return this.csvRowList[index]; }
	}

	/// <summary>
	/// The enumerator walks the list lazily, so changing the list mid-loop would throw.
	/// </summary>
	public IEnumerator<CsvRow> GetEnumerator()
	{
		foreach (CsvRow rowData in this.csvRowList)
		{
			yield return rowData;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
