/*
 * Defines the Product data type and a static registry of all loaded products. Initialize creates
 * the store once, AddToProductList skips products the store already contains, and the lookups
 * filter by product type and by the qualities a business class allows. Sprites come from the file
 * path for custom products and from default placeholders otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Enums;

/// <summary>
/// Tells product prices/costs/sprites.
/// </summary>
[Serializable]
public class Product : IComparable<Product>
{
	public string productType;
	public QualityType quality;
	public float pricePerUnit;
	public string imagePath;
	public Color32[] availableColors;

	public bool canHaveAnyColor;
	public bool isRotatable;
	public bool lockRotationToEvenAngles;
	public bool isConsumeable;

	public bool isCustom;

	public string ProductName { get { return Utils.ConvertEnumStringToReadableString(this.productType); } }

	/// <summary>
	/// Returns 0 when type and quality both match and 1 otherwise, so it tests likeness rather than
	/// giving an order.
	/// </summary>
	public int CompareTo(Product other)
	{
		if (!other.productType.Equals(this.productType) || other.quality != this.quality)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
}

public class ProductListManager
{
	private static DynamicArray<Product> allProducts;

	private static bool isInitialized;

	/// <summary>
	/// Must run before any add or lookup, since allProducts is created only here; later calls do
	/// nothing.
	/// </summary>
	public static void Initialize()
	{
		if (!isInitialized)
		{
			allProducts = new DynamicArray<Product>(32, true);
			isInitialized = true;
		}
	}

	public static void AddToProductList(Product product)
	{
		if (!allProducts.Contains(product))
		{
			allProducts.Add(product);
		}
	}

	public static void ClearProductList()
	{
		allProducts.Clear();
	}

	/// <summary>
	/// Results follow productTypes order, then registry order, and List.Contains stops one product
	/// instance from appearing twice.
	/// </summary>
	public static List<Product> GetListOfPossibleProducts(string[] productTypes, BusinessClass businessClass)
	{
		List<Product> list = new List<Product>();

		QualityType[] qualityTypes = GetProductQualitiesFromBusinessClass(businessClass);

		for (int i = 0; i < productTypes.Length; i++)
		{
			for (int j = 0; j < allProducts.Length; j++)
			{
				if (allProducts.array[j].productType.Equals(productTypes[i]) && Utils.Contains<QualityType>(qualityTypes, allProducts.array[j].quality) && !list.Contains(allProducts.array[j]))
				{
					list.Add(allProducts.array[j]);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Returns the first registry entry of that type with an allowed quality, or null when none
	/// matches.
	/// </summary>
	public static Product GetProduct(string productType, BusinessClass businessClass)
	{
		QualityType[] qualityTypes = GetProductQualitiesFromBusinessClass(businessClass);

		for (int j = 0; j < allProducts.Length; j++)
		{
			if (allProducts.array[j].productType.Equals(productType) && Utils.Contains<QualityType>(qualityTypes, allProducts.array[j].quality))
			{
				return allProducts.array[j];
			}
		}

		return null;
	}

	/// <summary>
	/// A null product yields default SpriteColorables; custom products load their sprite from
	/// imagePath.
	/// </summary>
	public static SpriteColorables GetSpritesColorablesFromProduct(Product product)
	{
		return product != null ? product.isCustom ? new SpriteColorables() { sprite = Utils.LoadImage(product.imagePath, 350, true, false, true), avialableColors = product.availableColors } :
				new SpriteColorables() { sprite = DataPlaceholder.GetDefaultBusinessProductSpriteByProductName(product.productType, product.quality), avialableColors = product.availableColors } :
			default;
	}

	/// <summary>
	/// Cheap allows Low; Small allows Low and Medium; Medium and Large allow all three; Exclusive
	/// allows only High. Any other class gets an empty array, so lookups for it find nothing.
	/// </summary>
	private static QualityType[] GetProductQualitiesFromBusinessClass(BusinessClass businessClass)
	{
		switch (businessClass)
		{
			case BusinessClass.Cheap: 
				return new QualityType[] { QualityType.Low };
			case BusinessClass.Small: 
				return new QualityType[] { QualityType.Low, QualityType.Medium };
			case BusinessClass.Medium:
			case BusinessClass.Large:
				return new QualityType[] { QualityType.Low, QualityType.Medium, QualityType.High };
			case BusinessClass.Exclusive:
				return new QualityType[] { QualityType.High };
			default:
				return new QualityType[] { };
		}
	}
}
