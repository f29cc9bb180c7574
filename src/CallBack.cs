/// <summary>
/// Callback signatures; uinode passes CallBack its own id and itself by reference.
/// </summary>
public delegate void CallBack(int id, ref uinode node);
public delegate void CallBackTmp();
public delegate void UIActionCallBack(uinode node);
