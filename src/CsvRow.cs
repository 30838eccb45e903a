using System.Collections;
using System.Collections.Generic;

public class CsvRow : IEnumerable<string>
{
	static readonly char defaultSeparator = ',';

	public CsvRow(string textRow) : this(textRow, defaultSeparator)
	{ }

	public CsvRow(string textData, char separator)
	{
		this.itemList = new List<string>();

		// Метод предполагает, что текстовой поток необходимо прочитать «как есть» 
		// (без нормализации символов перевода строк)

		string[] textItems = textData.Split(separator);
		string itemText = string.Empty;
		bool isQuoted = false;

		// A piece starting with a quote gathers the following pieces until one ends with a quote:
		// a,"b,c",d gives a | b,c | d.
		foreach (string textItem in textItems)
		{
			if (isQuoted)
			{
				// Split removed this separator, so it is put back inside the quoted field.
				itemText += separator;
			}

			itemText += textItem;

			if (!isQuoted && textItem.StartsWith("\""))
			{
				isQuoted = true;
				itemText = itemText.Substring(1);
			}

			// A lone quote that opened the field is not also its closing quote.
			if (isQuoted && textItem.EndsWith("\"") && itemText.Length > 0)
			{
				isQuoted = false;
				// Only the outer quotes are stripped; doubled quotes inside stay as they are.
				itemText = itemText.Substring(0, itemText.Length - 1);
			}

			if (!isQuoted)
			{
				this.itemList.Add(itemText); itemText = string.Empty;
			}
		}
	}

	List<string> itemList; // содержит текстовые представления значений элементов

	public int Count
	{
		get { return this.itemList.Count; }
	}

	public string this[int index]
	{
		get { return this.itemList[index]; }
	}

	public IEnumerator<string> GetEnumerator()
	{
		foreach (string item in this.itemList)
		{
			yield return item;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
