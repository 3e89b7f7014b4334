/*
 * Scrolls the first material's _MainTex offset while TurningManager reports a turn, adding
 * m_v2UVRate times frame time times cStr on each LateUpdate.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
    //object references
    internal const int m_iMaterialIndex = 0;
    internal const string m_strTextureName = "_MainTex";
    //animation members
    public Vector2 m_v2UVRate = new Vector2(1f, 0f);
    internal Vector2 m_v2UVOffset = Vector2.zero;
    internal Vector2 l_v2OldOffsets = Vector2.zero;
	
	// Initialisation
  void Start()
  {
	l_v2OldOffsets =  renderer.materials[m_iMaterialIndex].GetTextureOffset(m_strTextureName);
  }
  //animate till destruction
	void LateUpdate()
  {
  
	if(TurningManager.action == TurningManager.CurrentAction.Turn || TurningManager.action == TurningManager.CurrentAction.TurnAndHill) 
	{
      m_v2UVOffset += m_v2UVRate * Time.deltaTime * TurningManager.cStr;
	}
	// Y is pinned to the offset read in Start, so only X scrolls; X starts from zero, not from
	// that offset.
	m_v2UVOffset.y = l_v2OldOffsets.y;
    renderer.materials[m_iMaterialIndex].SetTextureOffset(m_strTextureName, m_v2UVOffset);
		
	}
}
