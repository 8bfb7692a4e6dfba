// Stand-in for the NGUI widget kit: a widget showing a whole texture (UIWidget.mainTexture).
public class UITexture : UIWidget
{
}
