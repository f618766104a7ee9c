/*
 * Model classes for parts of an entity-detail JSON reply, filled by JavaScriptSerializer through
 * property names that match the JSON keys. Lists take JSON arrays, and object-typed members hold
 * whatever value the JSON has, without a fixed type.
 */
using System;
using System.Collections.Generic;

namespace JALVOTOR
{
    /// <summary>
    /// Its multisetAttribute is object-typed, unlike the typed list in BasicdetailAttribute, so
    /// nested values here stay untyped.
    /// </summary>
    public  class Attribute
    {
        public object multisetAttribute { get; set; }
        public string attributeName { get; set; }
        public string attributeValue { get; set; }
    }

    /// <summary>
    /// A name/value pair that FetchProposalMapping matches by name, such as "Plan" and "Partner SP
    /// Code". multisetAttribute is null when the key is absent, and the mapping checks for that.
    /// </summary>
    public class BasicdetailAttribute
    {
        public string name { get; set; }
        public string value { get; set; }
        public List<multisetAttribute> multisetAttribute { get; set; }
    }
    /// <summary>
    /// One set of name/value rows; the mapping searches these for "Bank A/C No".
    /// </summary>
    public class multisetAttribute
    {
        public List<Attribute1> attributes { get; set; }
    }
    public class Attribute1
    {
        public string name { get; set; }
        public string value { get; set; }
    }



    public class Benefit
    {
        public string inceptionDate { get; set; }
        public string expiryDate { get; set; }
        public string benefitCode { get; set; }
        public string benefitName { get; set; }
        public string premium { get; set; }
        public string mandOpt { get; set; }
        public object deleteIndicator { get; set; }
        public string upsellSumInsured { get; set; }
        public string upsellPremium { get; set; }
        public List<Attribute> attributes { get; set; }
    }
    public class ChildRow
    {
        public List<Row> rows { get; set; }
    }
    public class CollectionDetail
    {
        public object chequeType { get; set; }
        public string collectionMode { get; set; }
        public object transactionReferenceNumber { get; set; }
        public string instrumentNumber { get; set; }
        public string collectionDate { get; set; }
        public string collectionAmount { get; set; }
        public string collectionSource { get; set; }
        public string instrumentAmount { get; set; }
        public string premiumToCollect { get; set; }
        public string receiptNumber { get; set; }
        public List<CollectionDetail2> collectionDetails { get; set; }
    }
    public class CollectionDetail2
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class Column
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
