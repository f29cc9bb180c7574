/*
 * Keeps a list of block ids, allowing duplicates, where Del removes every occurrence of an id.
 */
using System.Collections.Generic;

public class CDelBlock
{
	public List<int> mDelBlock = new List<int> ();

	public CDelBlock ()
	{
	}

	public void Clear ()
	{
		mDelBlock.Clear ();
	}

	public void Add (int id)
	{
		mDelBlock.Add (id);
	}

	public void Del (int id)
	{
		for (int i=0; i< mDelBlock.Count; i++) {
			if (mDelBlock [i] == id) {
				mDelBlock.RemoveAt (i);
				// Stepping back rechecks the element shifted into slot i, so consecutive
				// duplicates are all removed.
				i--;
			}
		}
	}
}
