namespace CaldeRia.ClassLib
{
	/// <summary>
	/// Code表实体类
	/// </summary>
	public class Message
	{
		/// <summary>
        /// CODE_SID
		/// </summary>
        private string m_codeSid;
		/// <summary>
		/// CODE_SID
        /// </summary>
        public string codeSid
        {
            // One row of the code table; every column, including enabled, sort and version, is
            // held as a string.
            get { return this.m_codeSid; }
            set { this.m_codeSid = value; }
        }
		/// <summary>
        /// CODE_CATEGORY
		/// </summary>
        private string m_codeCategory;
		/// <summary>
		/// CODE_CATEGORY
        /// </summary>
        public string codeCategory
        {
            get { return this.m_codeCategory; }
            set { this.m_codeCategory = value; }
        }
		/// <summary>
        /// CODE_VALUE
		/// </summary>
        private string m_codeValue;
		/// <summary>
		/// CODE_VALUE
        /// </summary>
        public string codeValue
        {
            get { return this.m_codeValue; }
            set { this.m_codeValue = value; }
        }
		/// <summary>
        /// CODE_DISPLAY
		/// </summary>
        private string m_codeDisplay;
		/// <summary>
		/// CODE_DISPLAY
        /// </summary>
        public string codeDisplay
        {
            get { return this.m_codeDisplay; }
            set { this.m_codeDisplay = value; }
        }
		/// <summary>
        /// CODE_DISPLAY_CN
		/// </summary>
        private string m_codeDisplayCn;
		/// <summary>
		/// CODE_DISPLAY_CN
        /// </summary>
        public string codeDisplayCn
        {
            // codeDisplayCn and codeDisplayCN below are separate fields; setting one does not set
            // the other. The same holds for the En/EN and Jp/JP pairs.
            get { return this.m_codeDisplayCn; }
            set { this.m_codeDisplayCn = value; }
        }
		/// <summary>
        /// CODE_DISPLAY_EN
		/// </summary>
        private string m_codeDisplayEn;
		/// <summary>
		/// CODE_DISPLAY_EN
        /// </summary>
        public string codeDisplayEn
        {
            get { return this.m_codeDisplayEn; }
            set { this.m_codeDisplayEn = value; }
        }
		/// <summary>
        /// CODE_DISPLAY_JP
		/// </summary>
        private string m_codeDisplayJp;
		/// <summary>
		/// CODE_DISPLAY_JP
        /// </summary>
        public string codeDisplayJp
        {
            get { return this.m_codeDisplayJp; }
            set { this.m_codeDisplayJp = value; }
        }
		/// <summary>
        /// PARENT_CODE_VALUE
		/// </summary>
        private string m_parentCodeValue;
		/// <summary>
		/// PARENT_CODE_VALUE
        /// </summary>
        public string parentCodeValue
        {
            get { return this.m_parentCodeValue; }
            set { this.m_parentCodeValue = value; }
        }
		/// <summary>
        /// ENABLED
		/// </summary>
        private string m_enabled;
		/// <summary>
		/// ENABLED
        /// </summary>
        public string enabled
        {
            // Held as text rather than bool, so a check must compare the stored string;
            // enabledName carries the display form separately.
            get { return this.m_enabled; }
            set { this.m_enabled = value; }
        }
		/// <summary>
        /// SORT
		/// </summary>
        private string m_sort;
		/// <summary>
		/// SORT
        /// </summary>
        public string sort
        {
            // The sort value is a string, so ordering by it is text ordering unless the caller
            // parses it: "10" sorts before "9".
            get { return this.m_sort; }
            set { this.m_sort = value; }
        }
		/// <summary>
        /// CREATED_BY
		/// </summary>
        private string m_createdBy;
		/// <summary>
		/// CREATED_BY
        /// </summary>
        public string createdBy
        {
            get { return this.m_createdBy; }
            set { this.m_createdBy = value; }
        }
		/// <summary>
        /// CREATED_DT
		/// </summary>
        private string m_createdDt;
		/// <summary>
		/// CREATED_DT
        /// </summary>
        public string createdDt
        {
            get { return this.m_createdDt; }
            set { this.m_createdDt = value; }
        }
		/// <summary>
        /// UPDATED_BY
		/// </summary>
        private string m_updatedBy;
		/// <summary>
		/// UPDATED_BY
        /// </summary>
        public string updatedBy
        {
            get { return this.m_updatedBy; }
            set { this.m_updatedBy = value; }
        }
		/// <summary>
        /// UPDATED_DT
		/// </summary>
        private string m_updatedDt;
		/// <summary>
		/// UPDATED_DT
        /// </summary>
        public string updatedDt
        {
            get { return this.m_updatedDt; }
            set { this.m_updatedDt = value; }
        }
		/// <summary>
        /// VERSION
		/// </summary>
        private string m_version;
		/// <summary>
		/// VERSION
        /// </summary>
        public string version
        {
            get { return this.m_version; }
            set { this.m_version = value; }
        }
		/// <summary>
        /// ATTRIBUTE1
		/// </summary>
        private string m_attribute1;
		/// <summary>
		/// ATTRIBUTE1
        /// </summary>
        public string attribute1
        {
            get { return this.m_attribute1; }
            set { this.m_attribute1 = value; }
        }
		/// <summary>
        /// ATTRIBUTE2
		/// </summary>
        private string m_attribute2;
		/// <summary>
		/// ATTRIBUTE2
        /// </summary>
        public string attribute2
        {
            get { return this.m_attribute2; }
            set { this.m_attribute2 = value; }
        }
		/// <summary>
        /// ATTRIBUTE3
		/// </summary>
        private string m_attribute3;
		/// <summary>
		/// ATTRIBUTE3
        /// </summary>
        public string attribute3
        {
            get { return this.m_attribute3; }
            set { this.m_attribute3 = value; }
        }
		/// <summary>
        /// ATTRIBUTE4
		/// </summary>
        private string m_attribute4;
		/// <summary>
		/// ATTRIBUTE4
        /// </summary>
        public string attribute4
        {
            get { return this.m_attribute4; }
            set { this.m_attribute4 = value; }
        }
		/// <summary>
        /// ATTRIBUTE5
		/// </summary>
        private string m_attribute5;
		/// <summary>
		/// ATTRIBUTE5
        /// </summary>
        public string attribute5
        {
            get { return this.m_attribute5; }
            set { this.m_attribute5 = value; }
        }
		/// <summary>
        /// ATTRIBUTE6
		/// </summary>
        private string m_attribute6;
		/// <summary>
		/// ATTRIBUTE6
        /// </summary>
        public string attribute6
        {
            get { return this.m_attribute6; }
            set { this.m_attribute6 = value; }
        }
		/// <summary>
        /// DESCRIPTION
		/// </summary>
        private string m_description;
		/// <summary>
		/// DESCRIPTION
        /// </summary>
        public string description
        {
            get { return this.m_description; }
            set { this.m_description = value; }
        }
        /// <summary>
        /// 标签名称
        /// </summary>
        private string m_codeCategoryNm;
        /// <summary>
        /// 标签名称
        /// </summary>
        public string codeCategoryNm
        {
            get { return this.m_codeCategoryNm; }
            set { this.m_codeCategoryNm = value; }
        }
        /// <summary>
        /// 有效标志名
        /// </summary>
        private string m_enabledName;
        /// <summary>
        /// 有效标志名
        /// </summary>
        public string enabledName
        {
            get { return this.m_enabledName; }
            set { this.m_enabledName = value; }
        }
        /// <summary>
        /// 排序入力框对象
        /// </summary>
        private string m_sortNum;
        /// <summary>
        /// 排序入力框对象
        /// </summary>
        public string sortNum
        {
            // Separate from sort; nothing here copies between the two.
            get { return this.m_sortNum; }
            set { this.m_sortNum = value; }
        }
        
        /// <summary>
        /// 中文
        /// </summary>
        private string m_codeDisplayCN;
        /// <summary>
        /// 中文
        /// </summary>
        public string codeDisplayCN
        {
            // Independent of codeDisplayCn above despite the similar name.
            get { return this.m_codeDisplayCN; }
            set { this.m_codeDisplayCN = value; }
        }
        /// <summary>
        /// 英文
        /// </summary>
        private string m_codeDisplayEN;
        /// <summary>
        /// 英文
        /// </summary>
        public string codeDisplayEN
        {
            get { return this.m_codeDisplayEN; }
            set { this.m_codeDisplayEN = value; }
        }
        /// <summary>
        /// 日文
        /// </summary>
        private string m_codeDisplayJP;
        /// <summary>
        /// 日文
        /// </summary>
        public string codeDisplayJP
        {
            get { return this.m_codeDisplayJP; }
            set { this.m_codeDisplayJP = value; }
        }
	}
}
