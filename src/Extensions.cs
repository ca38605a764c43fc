using UnityEngine;

/// <remarks>
/// 게임에 컴포넌트를 할당할 때 사용 할 확장 메소드를 모아둔 list이다.
/// </remarks>
public static class Extensions {
    /// <summary>
    /// 투명도 조정
    /// </summary>
	public static void setTransparency(this UnityEngine.UI.Image p_image, float p_transparency)
	{   
		if(p_image != null)
		{
			Color __alpha = p_image.color;
			__alpha.a = p_transparency;
			p_image.color = __alpha;
		}
	}
}
