/// <summary>Where a ScrollingList keeps its selected view: at a fixed place (Top, Center, Bottom), or moving between the ends.</summary>
public enum SelectedItemAlignment {
	Top,
	Center,
	Bottom,
	Moving
}
