/*
 * One billing package deserialized from the platform's billing response; the plugin code reads
 * only description, writing one line per package.
 */
using System;

namespace CaldeRia.ClassLib
{
    public class BillSuite
    {
        ///SID
        public string productSid { get; set; }
        ///套餐简称
        public string productName { get; set; }
        ///描述
        public string description { get; set; }
        ///可用余额
        public decimal? balance { get; set; }
        ///是否支持余额 0否；1是
        public Nullable<int> payType { get; set; }
    }
}
