/// <summary>
/// 使用 TMP 文本的自定义按钮
/// </summary>
public class CustomButton_TMPText : CustomButton
{
}
