using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade kinds and the upgrade tables; boosterData is Resources/UpgradeTables/Boosters and
/// partsData Resources/UpgradeTables/Parts, spreadsheets whose first row names the columns and whose
/// first column names the rows.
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
    /// The parts of a car: one part per category with its grade, and the race modification.
    /// </summary>
    public class UpgradeList {
        public bool raceMod;
        readonly UpgradeGrade[] grades = new UpgradeGrade[Enum.GetValues(typeof(UpgradeCategory)).Length];

        public UpgradeList() {
        }

        public UpgradeList(NetworkModel.Upgrades upgrades) {
            raceMod = upgrades.RaceMod;
            if (upgrades.Parts != null) {
                for (int i = 0; i < upgrades.Parts.Count && i < grades.Length; i++) {
                    grades[i] = (UpgradeGrade)upgrades.Parts[i];
                }
            }
        }

        public UpgradeGrade this[UpgradeCategory category] {
            get { return grades[(int)category]; }
            set { grades[(int)category] = value; }
        }

        /// <summary>
        /// How many parts of the category are of the grade: 0 or 1.
        /// </summary>
        public int Count(UpgradeCategory category, UpgradeGrade grade) {
            return this[category] == grade ? 1 : 0;
        }

        /// <summary>
        /// Upgrades with a part of the grade in every category.
        /// </summary>
        public static NetworkModel.Upgrades CreateUpgrades(UpgradeGrade grade) {
            var list = new UpgradeList();
            for (int i = 0; i < list.grades.Length; i++) {
                list.grades[i] = grade;
            }
            return list.ToNetworkModel();
        }

        public NetworkModel.Upgrades ToNetworkModel() {
            var upgrades = new NetworkModel.Upgrades();
            upgrades.RaceMod = raceMod;
            upgrades.Parts = new List<int>();
            foreach (var grade in grades) {
                upgrades.Parts.Add((int)grade);
            }
            return upgrades;
        }
    }

    public static Table boosterData;
    public static Table partsData;

    /// <summary>
    /// Loads the tables unless they are loaded.
    /// </summary>
    public static void CheckLoaded() {
        if (boosterData == null) {
            ReloadTables();
        }
    }

    public static void ReloadTables() {
        boosterData = new Table(Xml2Table.LoadXmlFromAsset(Resources.Load<TextAsset>("UpgradeTables/Boosters")));
        partsData = new Table(Xml2Table.LoadXmlFromAsset(Resources.Load<TextAsset>("UpgradeTables/Parts")));
    }

    /// <summary>
    /// A value of the parts table: a row per grade and one for the race modification.
    /// </summary>
    public static float GetPartsValue(string row, string column) {
        if (partsData == null) {
            ReloadTables();
        }
        return partsData.GetValue(row, column);
    }

    /// <summary>
    /// The common money that installing every part of the list costs: each part a share of the car's
    /// price by its grade, more on a race car. Example: a 15,000 car with two Silver parts at 0.05
    /// costs 1,500.
    /// </summary>
    public static Money GetPartsInstallPriceFull(UpgradeList list, string carName, bool raceMod) {
        float carPrice = InfoCarData.instance.CarInfoByName(carName).priceCommon;
        float factor = raceMod ? GetPartsValue("RaceMod", "Price") : 1f;
        float price = 0f;
        foreach (UpgradeCategory category in Enum.GetValues(typeof(UpgradeCategory))) {
            if (list[category] != UpgradeGrade.Nothing) {
                price += carPrice * GetPartsValue(list[category].ToString(), "Price") * factor;
            }
        }
        return new Money(Mathf.RoundToInt(price), 0);
    }

    /// <summary>
    /// What installing the parts of upgrades on the car costs.
    /// </summary>
    public static Money GetPartsInstallPrice(NetworkModel.Upgrades upgrades, string carName, bool raceMod) {
        return GetPartsInstallPriceFull(new UpgradeList(upgrades), carName, raceMod);
    }
}
