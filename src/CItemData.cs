/*
 * Plain record for one item, filled from XML attributes by item.Load.
 */
using UnityEngine;


public class CItemData
{
 public int id;
 public int icon;
 public int type;

 public string name;
 public string des;

 public int value1;  
 public int value2;

 public int price;
	public CItemData()
	{
	}	
}
