/*
 * Rescales a GridLayoutGroup's padding, cell size and spacing whenever its rect changes, so that
 * three columns span the rect's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResponsiveGrid : MonoBehaviour {
	private RectTransform _rTrans;
	private GridLayoutGroup _grid;

	private RectTransform rTrans{
		get{
			if(_rTrans == null){
				_rTrans = transform as RectTransform;
			}
			return _rTrans;
		}
	}

	private GridLayoutGroup grid{
		get{
			if(_grid == null){
				_grid = GetComponent<GridLayoutGroup>();
			}
			return _grid;
		}
	}
	void Start () {
		
	}
	
	private void OnRectTransformDimensionsChange(){
		// Width the grid needs for three columns; e.g. padding 10 and 10, cells of 100 and spacing
		// of 20 give 360, so a 720-wide rect gives factor 2 and 200-wide cells, with each value
		// floored.
		float widthGrid = grid.padding.left + (grid.cellSize.x * 3) + (grid.spacing.x * 2) + grid.padding.right;
		float newFactor = rTrans.rect.size.x / widthGrid;
		grid.padding.left = Mathf.FloorToInt(grid.padding.left * newFactor);
		grid.padding.top = Mathf.FloorToInt(grid.padding.top * newFactor);
		grid.cellSize = new Vector2(Mathf.FloorToInt(grid.cellSize.x * newFactor), Mathf.FloorToInt(grid.cellSize.y * newFactor));
		grid.spacing = new Vector2(Mathf.FloorToInt(grid.spacing.x * newFactor), Mathf.FloorToInt(grid.spacing.y * newFactor));
		grid.padding.right = Mathf.FloorToInt(grid.padding.right * newFactor);
		grid.padding.bottom = Mathf.FloorToInt(grid.padding.bottom * newFactor);
	}

}
