namespace Unit2 {

/// <summary>
/// One map sheet: its name and its extent in WGS 84 degrees (x longitude, y latitude).
/// </summary>
public struct RMap {
	public string MapName;
	public double MinX;
	public double MinY;
	public double MaxX;
	public double MaxY;
	public double CenterX;
	public double CenterY;

	/// <summary>
	/// Sets the centre to the middle of the extent.
	/// </summary>
	public void Calc() {
		CenterX = (MinX + MaxX) / 2;
		CenterY = (MinY + MaxY) / 2;
	}
}

/// <summary>
/// One forest division (oddělení) of the stand list.
/// </summary>
public struct RODD {
	public string ODD;
}

}
