/*
 * Order line item records and their list response, where TicketWorkFlowModel wraps TicketWorkFlow
 * entries with a total. Each entry mixes typed numbers with amounts held as strings, so arithmetic
 * needs parsing first.
 */
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class TicketWorkFlow
	{
		public int CustomOrderId { get; set; }
		public int ProductId { get; set; }
		public string Sku { get; set; }
		public string Item { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// BuyingQty and Quantity are strings, UnitQty and QuantityPerUnit are ints, and
		/// CompositeOriginalQuantity is decimal, so values need converting before they can be
		/// compared.
		/// </summary>
		public string BuyingQty { get; set; }
		public int UnitQty { get; set; }
		public string SalesUnit { get; set; }
		public int SaleUnitId { get; set; }
		public string BundleUnitPrice { get; set; }
		public string Quantity { get; set; }
		public decimal CompositeOriginalQuantity { get; set; }
		public bool IsCompositeQuantitySet { get; set; }
		/// <summary>
		/// Price, Discount, Subtotal, CostPrice, BundleUnitPrice and ActualPrice are strings in
		/// whatever format the sender used, so parsing them can depend on the current culture.
		/// </summary>
		public string Price { get; set; }
		public string Discount { get; set; }
		public string Subtotal { get; set; }
		public string CostPrice { get; set; }
		public string Unit { get; set; }
		/// <summary>
		/// Timestamps here are strings, unlike the nullable DateTime fields in TicketModel.
		/// </summary>
		public string CreatedOnUtc { get; set; }
		/// <summary>
		/// TaxRate, ShippingCost and LabourNorm are decimal, so they can go into calculations
		/// directly.
		/// </summary>
		public decimal TaxRate { get; set; }
		public int OrderBy { get; set; }
		public bool Deleted { get; set; }
		public int ProductCategoryId { get; set; }
		public int ParentLineItemId { get; set; }
		public int QuantityPerUnit { get; set; }
		public bool ManualEntry { get; set; }
		public bool Paid { get; set; }
		public string ActualPrice { get; set; }
		public string OrderLineText { get; set; }
		public int CombinationId { get; set; }
		public int PackageId { get; set; }
		public string PackageName { get; set; }
		public int ReservationId { get; set; }
		public string ReferenceNote { get; set; }
		public decimal ShippingCost { get; set; }
		/// <summary>
		/// The four attribute id and value slots are fixed properties rather than a collection, so
		/// there is no place for a fifth attribute.
		/// </summary>
		public int Attribute1Id { get; set; }
		public int Attribute2Id { get; set; }
		public int Attribute3Id { get; set; }
		public int Attribute4Id { get; set; }
		public int AttributeValue1 { get; set; }
		public int AttributeValue2 { get; set; }
		public int AttributeValue3 { get; set; }
		public int AttributeValue4 { get; set; }
		public int StickerQuantity { get; set; }
		public string PickLineComment { get; set; }
		public bool IsPackagingComposite { get; set; }
		public bool IsMaterialItem { get; set; }
		public bool IsHandlingItem { get; set; }
		public decimal LabourNorm { get; set; }
		public int NumberOfEmployees { get; set; }
		public int AssemblyRequestOrderLineItemId { get; set; }
		public string UpdatedOnUtc { get; set; }
		public bool CustomerServiceSubcribed { get; set; }
		public int Id { get; set; }
	}

	public class TicketWorkFlowModel : BaseModel
	{
		public object ExtraData { get; set; }
		public List<TicketWorkFlow> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
