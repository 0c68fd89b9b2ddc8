using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade kinds and the upgrade tables; boosterData is Resources/UpgradeTables/Boosters, a
/// spreadsheet whose first row names the columns and whose first column names the rows.
/// </summary>
public static class UpgradeData2 {
    public enum UpgradeCategory {
        Engine,
        Induction,
        Intake,
        Drivetrain,
        Tires,
        Weight,
        Nitro,
        Turbo
    }

    public enum UpgradeGrade {
        Nothing,
        Silver,
        Race
    }

    public class Table {
        readonly Dictionary<string, Dictionary<string, float>> rows = new Dictionary<string, Dictionary<string, float>>();

        public Table(Xml2Table.XmlData xml) {
            var header = xml.data[0];
            for (int i = 1; i < xml.data.Count; i++) {
                var cells = xml.data[i];
                var row = new Dictionary<string, float>();
                for (int j = 1; j < cells.Count && j < header.Count; j++) {
                    float value;
                    if (float.TryParse(cells[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
                        row[header[j]] = value;
                    }
                }
                rows[cells[0]] = row;
            }
        }

        public float GetValue(string row, string column) {
            return rows[row][column];
        }
    }

    /// <summary>
    /// A car's installed parts: the grade of each category, in the categories' order, and whether
    /// it is a race car.
    /// </summary>
    public class UpgradeList {
        public bool raceMod;
        public List<UpgradeGrade> parts = new List<UpgradeGrade>();

        public UpgradeList(NetworkModel.Upgrades upgrades) {
            raceMod = upgrades.RaceMod;
            if (upgrades.Parts != null) {
                parts = upgrades.Parts.ConvertAll(grade => (UpgradeGrade)grade);
            }
        }

        /// <summary>
        /// Upgrades with a part of the grade in every category.
        /// </summary>
        public static NetworkModel.Upgrades CreateUpgrades(UpgradeGrade grade) {
            var upgrades = new NetworkModel.Upgrades();
            upgrades.Parts = new List<int>();
            foreach (UpgradeCategory category in System.Enum.GetValues(typeof(UpgradeCategory))) {
                upgrades.Parts.Add((int)grade);
            }
            return upgrades;
        }
    }

    public static Table boosterData;
    /// <summary>
    /// Resources/UpgradeTables/Parts: the common price of one part of each grade (columns) for each
    /// car class, a race car's from the class's "Race" row (e.g. Chapter1Race).
    /// </summary>
    public static Table partsData;

    public static void ReloadTables() {
        boosterData = new Table(Xml2Table.LoadXmlFromAsset(Resources.Load<TextAsset>("UpgradeTables/Boosters")));
        partsData = new Table(Xml2Table.LoadXmlFromAsset(Resources.Load<TextAsset>("UpgradeTables/Parts")));
    }

    public static void CheckLoaded() {
        if (boosterData == null) {
            ReloadTables();
        }
    }

    /// <summary>
    /// What installing the parts of upgrades on the car costs.
    /// </summary>
    public static Money GetPartsInstallPrice(NetworkModel.Upgrades upgrades, string carName, bool raceMod) {
        CheckLoaded();
        var row = InfoCarData.CarClassByName(carName) + (raceMod ? "Race" : "");
        float price = 0;
        foreach (var grade in new UpgradeList(upgrades).parts) {
            if (grade != UpgradeGrade.Nothing) {
                price += partsData.GetValue(row, grade.ToString());
            }
        }
        return new Money(price, 0);
    }
}
