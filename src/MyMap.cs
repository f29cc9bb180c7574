/*
 * Loads a stage by feeding one map string to the NPC path, NPC, block and begin-position loaders,
 * then rebuilds the area and begin position.
 */
using UnityEngine;
using System.Security;

public class MyMap
{
	private SecurityElement se = null;

	public MyMap(){
	}

	public void LoadStage(string mapstr){
		gDefine.gNpc.ClearNpc(false);
		gDefine.gNpcPath.Edit_Load(mapstr);
		gDefine.gNpc.Edit_Load(mapstr);
		gDefine.gNpc.ReadyNpc ();
		gDefine.gBlock.Edit_Load(mapstr);
		gDefine.gStageBeginPos.Edit_Load(mapstr);
		gDefine.gArea.ReCalcAll ();//重新根据array生成计算
		gDefine.gStageBeginPos.ResetBeginPos ();
	}
}
