using UnityEngine;

/// <summary>
/// The shop's card of a car.
/// </summary>
public class ShopCarParams : MonoBehaviour
{
    [SerializeField] private UILabel nameLabel;

    public void SetCar(string carName)
    {
        nameLabel.text = InfoCarData.instance.CarInfoByName(carName).fullName;
    }
}
