/*
 * Holds one serializable procurement record per ProcureableProductType value, built by the
 * ProcurementData constructor; each record keeps procured and ordered flags, an ordered quantity,
 * and order and arrival times stored as strings.
 */
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class ProcureableProductData {

    public Enums.ProcureableProductType type;
    public bool isProcured;
    public bool isOrdered;
    public int orderedQuantity;
    public string orderDateTimeString;
    public string arrivalDateTimeString;

    public ProcureableProductData(Enums.ProcureableProductType type)
    {
        this.type = type;
    }

}

[Serializable]
public class ProcurementData
{
    public List<ProcureableProductData> allProducts;

    public ProcurementData() {
        allProducts = new List<ProcureableProductData>();
        // Enum.GetValues returns values sorted by numeric value, so allProducts follows enum value
        // order rather than declaration order.
        List<Enums.ProcureableProductType> allTypes = ((Enums.ProcureableProductType[])Enum.GetValues(typeof(Enums.ProcureableProductType))).Cast<Enums.ProcureableProductType>().ToList();
        for (int i = 0; i < allTypes.Count; i++)
        {
            allProducts.Add(new ProcureableProductData(allTypes[i]));
        }
    }
    

}
