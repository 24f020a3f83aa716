/*
 * Describes one entry of a code lookup table. It holds a category, a value, display texts in
 * several languages, a parent code value, an enabled flag, ordering fields, created and updated
 * by/at fields, a version and six spare attributes. Every field is a plain string behind a
 * passthrough property with no logic, so entries are only as consistent as the data put into them.
 */
namespace CaldeRia.ClassLib
{
    //作业状态表
    public class task_status
    {
        private string _codeSid;
        private string _codeCategory;
        private string _codeValue;
        private string _codeDisplay;
        /// <summary>
        /// The Cn, En and Jp fields and the CN, EN and JP fields below are six separate stores.
        /// Properties that differ only in letter case do not share a value, so setting
        /// codeDisplayCn leaves codeDisplayCN null.
        /// </summary>
        private string _codeDisplayCn;
        private string _codeDisplayEn;
        private string _codeDisplayJp;
        private string _parentCodeValue;
        /// <summary>
        /// enabled and enabledName are kept independently, and nothing derives the name from the
        /// flag.
        /// </summary>
        private string _enabled;
        /// <summary>
        /// sort and sortNum are separate strings, and ordering by either compares text. "10" comes
        /// before "9" unless the value is parsed to a number first.
        /// </summary>
        private string _sort;
        private string _createdBy;
        private string _createdDt;
        private string _updatedBy;
        private string _updatedDt;
        /// <summary>
        /// Held as text, with no increment or comparison logic in this class.
        /// </summary>
        private string _version;
        /// <summary>
        /// attribute1 through attribute6 have no fixed meaning in this class. Their content depends
        /// entirely on what is assigned to them.
        /// </summary>
        private string _attribute1;
        private string _attribute2;
        private string _attribute3;
        private string _attribute4;
        private string _attribute5;
        private string _attribute6;
        private string _description;
        /// <summary>
        /// codeCategoryNm sits beside codeCategory with no link between them, so the two can
        /// disagree.
        /// </summary>
        private string _codeCategoryNm;
        private string _enabledName;
        private string _sortNum;
        private string _codeDisplayCN;
        private string _codeDisplayEN;
        private string _codeDisplayJP;
        public string codeSid { get { return this._codeSid; } set { this._codeSid = value; } }
        public string codeCategory { get { return this._codeCategory; } set { this._codeCategory = value; } }
        public string codeValue { get { return this._codeValue; } set { this._codeValue = value; } }
        public string codeDisplay { get { return this._codeDisplay; } set { this._codeDisplay = value; } }
        public string codeDisplayCn { get { return this._codeDisplayCn; } set { this._codeDisplayCn = value; } }
        public string codeDisplayEn { get { return this._codeDisplayEn; } set { this._codeDisplayEn = value; } }


        public string codeDisplayJp { get { return this._codeDisplayJp; } set { this._codeDisplayJp = value; } }

        public string parentCodeValue { get { return this._parentCodeValue; } set { this._parentCodeValue = value; } }
        public string enabled { get { return this._enabled; } set { this._enabled = value; } }
        public string sort { get { return this._sort; } set { this._sort = value; } }
        public string createdBy { get { return this._createdBy; } set { this._createdBy = value; } }
        public string createdDt { get { return this._createdDt; } set { this._createdDt = value; } }
        public string updatedBy { get { return this._updatedBy; } set { this._updatedBy = value; } }
        public string updatedDt { get { return this._updatedDt; } set { this._updatedDt = value; } }
        public string version { get { return this._version; } set { this._version = value; } }
        public string attribute1 { get { return this._attribute1; } set { this._attribute1 = value; } }
        public string attribute2 { get { return this._attribute2; } set { this._attribute2 = value; } }
        public string attribute3 { get { return this._attribute3; } set { this._attribute3 = value; } }
        public string attribute4 { get { return this._attribute4; } set { this._attribute4 = value; } }
        public string attribute5 { get { return this._attribute5; } set { this._attribute5 = value; } }
        public string attribute6 { get { return this._attribute6; } set { this._attribute6 = value; } }
        public string description { get { return this._description; } set { this._description = value; } }
        public string codeCategoryNm { get { return this._codeCategoryNm; } set { this._codeCategoryNm = value; } }
        public string enabledName { get { return this._enabledName; } set { this._enabledName = value; } }
        public string sortNum { get { return this._sortNum; } set { this._sortNum = value; } }
        public string codeDisplayCN { get { return this._codeDisplayCN; } set { this._codeDisplayCN = value; } }
        public string codeDisplayEN { get { return this._codeDisplayEN; } set { this._codeDisplayEN = value; } }
        public string codeDisplayJP { get { return this._codeDisplayJP; } set { this._codeDisplayJP = value; } }
    }

}
