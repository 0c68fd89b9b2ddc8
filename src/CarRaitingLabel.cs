/*
 * Splits a rating over two labels, the whole part on the left and the first decimal digit on the
 * right; 4.27 shows "4" and "2".
 */
using UnityEngine;

public class CarRaitingLabel : MonoBehaviour {

	public UILabel left;
	public UILabel right;

	private float _rating;

	public float rating { get { return _rating; } set { _rating = value; Repaint();} }

	private void OnEnable(){
		Repaint();
	}

	private void Repaint () {
		if(left)
			left.text = Mathf.FloorToInt(rating).ToString();

		if(right)
			right.text = Mathf.FloorToInt((rating - Mathf.FloorToInt(rating)) * 10).ToString();
	}
}
