/*
 * A WinForms text box that can limit typing to numbers. KeyDown saves the trimmed text and key
 * code, KeyPress saves the caret position and the typed character, and TextChanged then checks the
 * new text against the numeric settings, putting the saved text and caret back when the check
 * fails. The OnlyNumber, LessThanZero, NumericType, DefaultValue and DecimalDigits setters check
 * each new value against the others; on a mismatch they show a message box and keep the old value,
 * so the order they are set in decides which one is rejected. An emptied box is refilled with the
 * default value on text change, focus loss and validation.
 */
using System;

namespace TELLEVAN.Windows.Forms
{

    /// <summary>
    ///<文本类>
    /// </summary>
    public class TextBox : System.Windows.Forms.TextBox
    {
        //前一次光标开始的位置，如果最后光标开始的位置等于这个值，KeyPress事件将不会触发
        private int m_SelectionStart_Old = 0;
        //私有KeyValue使用在KeyDown中记录键值
        private int m_KeyValue = 0;
        //存储当前KeyChar的值
        private char m_KeyChar;

        #region

        /// <summary>
        /// Text as it was when the last key went down, trimmed; TextChanged restores it when the
        /// new text is rejected.
        /// </summary>
        private string m_Text_Old = "";
        /// <summary>
        /// Off by default, so none of the numeric checks in TextChanged run until it is switched
        /// on.
        /// </summary>
        private bool m_OnlyNumber = false;
        /// <summary>
        /// True by default, meaning negative values are accepted.
        /// </summary>
        private bool m_LessThanZero = true;
        public enum NumericTypes { Int16, Int32, Int64, Float, Double, Decimal };
        /// <summary>
        /// Double by default; the integer types reject '.' outright, while Float, Double and
        /// Decimal are the only types the decimal-digit limit applies to.
        /// </summary>
        private NumericTypes m_NumericType = NumericTypes.Double;
        /// <summary>
        /// Stored with spaces removed; it refills the box whenever the text becomes empty.
        /// </summary>
        private string m_DefaultValue = "";
        /// <summary>
        /// Empty means no limit on digits after the point; otherwise it holds a non-negative
        /// integer string, checked only while OnlyNumber is on.
        /// </summary>
        private string m_DecimalDigits = "";


        public TextBox()
        {            
            // Field initializers have already run, so this copies the empty default.
            m_Text_Old = m_DefaultValue;

            // The handlers depend on the WinForms order KeyDown, KeyPress, TextChanged for one
            // keystroke, each storing state for the next.
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_KeyPress);
            this.TextChanged += new EventHandler(this.TextBox_TextChanged);
            this.LostFocus += new EventHandler(this.TextBox_LostFocus);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);            
        }
        #endregion

        #region Public Propertis
        public bool OnlyNumber
        {
            set
            {
                // Turning the check on is refused when a non-empty default does not convert to a
                // double, so an existing default never contradicts OnlyNumber.
                if (value)
                {
                    if (m_DefaultValue.Length > 0)
                    {
                        try
                        {
                            System.Convert.ToDouble(m_DefaultValue);
                        }
                        catch
                        {                            
                            System.Windows.Forms.MessageBox.Show("与默认值不匹配的OnlyNumber属性");
                            return;
                        }
                    }                    
                    m_OnlyNumber = value;                    
                }                
                else
                {
                    m_OnlyNumber = value;
                }
            }
            get { return m_OnlyNumber; }
        }

        /// <summary>
        /// Forbidding negatives is refused when a default exists, OnlyNumber is on and the current
        /// text is a negative number.
        /// </summary>
        public bool LessThanZero
        {
            set
            {
                if (m_DefaultValue.Length > 0 && this.OnlyNumber && !value && this.Text.Length>0)
                {
                    // This reads the box's current text rather than the default.
                    double de = System.Convert.ToDouble(this.Text);
                    if (de < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("与默认值不匹配的LessThanZero属性值");
                        return;
                    }
                }
                m_LessThanZero = value;
            }
            get
            {
                return m_LessThanZero;
            }
        }
        public NumericTypes NumericType
        {
            set
            {
                // Only checked once a default exists and OnlyNumber is on; e.g. a default of "1.5"
                // makes a switch to Int32 fail in Int32.Parse, so the type stays as it was.
                if (m_DefaultValue.Length > 0 && this.OnlyNumber)
                {
                    switch (value)
                    {
                        case NumericTypes.Int16:
                            try
                            {
                                System.Int16.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                        case NumericTypes.Int32:
                            try
                            {
                                System.Int32.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                        case NumericTypes.Int64:
                            try
                            {
                                System.Int64.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                        case NumericTypes.Float:
                            try
                            {
                                System.Single.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                        case NumericTypes.Decimal:
                            try
                            {
                                System.Decimal.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                        case NumericTypes.Double:
                            try
                            {
                                System.Double.Parse(m_DefaultValue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与默认值不匹配的NumericType属性");
                                return;
                            }
                            break;
                    }                    
                }
                // Reached when there is no default, numbers are not enforced, or the default
                // parsed as the new type.
                m_NumericType = value;
            }
            get
            {
                return m_NumericType;
            }
        }
        
        public string DefaultValue
        {
            set
            {
                // Spaces are dropped before any check, so " 1 2" is stored as "12".
                string strvalue = value.Replace(" ", "");
                // Without OnlyNumber any string is accepted as the default.
                if (this.OnlyNumber && strvalue.Length > 0)
                {
                    try
                    {
                        // A non-numeric string fails here and falls to the outer catch. Float and
                        // Double get no check beyond this conversion.
                        double de = System.Convert.ToDouble(strvalue);
                        if (!this.LessThanZero && de < 0)
                        {
                            System.Windows.Forms.MessageBox.Show("与LessThanZero属性不匹配的默认值");
                            return;
                        }
                        // A range failure lands in the inner catch; e.g. "70000" converts to a
                        // double but Int16.Parse overflows, so it is refused.
                        if (this.NumericType == NumericTypes.Int16)
                        {
                            try
                            {
                                System.Int16.Parse(strvalue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与NumericType属性不匹配的默认值");
                                return;
                            }
                        }
                        if (this.NumericType == NumericTypes.Int32)
                        {
                            try
                            {
                                System.Int32.Parse(strvalue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与NumericType属性不匹配的默认值");
                                return;
                            }
                        }
                        if (this.NumericType == NumericTypes.Int64)
                        {
                            try
                            {
                                System.Int64.Parse(strvalue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与NumericType属性不匹配的默认值");
                                return;
                            }
                        }
                        if (this.NumericType == NumericTypes.Decimal)
                        {
                            try
                            {
                                System.Decimal.Parse(strvalue);
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show("与NumericType属性不匹配的默认值");
                                return;
                            }
                        }
                    }
                    catch
                    {
                        // Only the double conversion reaches this catch, because the per-type
                        // parse failures are caught and return inside.
                        System.Windows.Forms.MessageBox.Show("与OnlyNumber属性不匹配的默认值");
                        return;
                    }
                }
                // Setting Text raises TextChanged, which checks the new default against the
                // current settings as if it were typed.
                m_DefaultValue = strvalue;
                this.Text = strvalue;
            }
            get
            {
                return m_DefaultValue;
            }
        }
        /// <summary>
        /// Checked only while OnlyNumber is on: "-1" is refused as negative, "2.5" converts to a
        /// double but fails Int32.Parse, and "ab" fails the conversion.
        /// </summary>
        public string DecimalDigits
        {
            set
            {
                string strvalue = value.Replace(" ", "");
                if (this.OnlyNumber && strvalue.Length > 0)
                {
                    try
                    {
                        double de = System.Convert.ToDouble(strvalue);
                        if (de < 0)
                        {
                            System.Windows.Forms.MessageBox.Show("为负数的小数位数");
                            return;
                        }
                        try
                        {
                            System.Int32.Parse(strvalue);
                        }
                        catch
                        {
                            System.Windows.Forms.MessageBox.Show("不为整数的小数位数");
                            return;
                        }
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("格式不合法的小数位数");
                        return;
                    }
                }
                // With OnlyNumber off any string is stored here, and IsDecimalDigits later
                // converts it with Convert.ToInt32.
                m_DecimalDigits = strvalue;            
            }
            get
            {
                return m_DecimalDigits;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// First step of a keystroke: snapshots the text that a rejected edit rolls back to.
        /// </summary>
        private void TextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            m_Text_Old = this.Text.Trim();
            m_KeyValue = e.KeyValue;
        }        
        /// <summary>
        /// Also runs for assignments made in code, including the rollbacks and leading-zero trims
        /// below, which re-enter this handler.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {           
            //本次按键只用于这一次文本变化，之后的代码赋值不再受其影响
            char tKeyChar = m_KeyChar;
            m_KeyChar = '\0';
            // Once an empty old text has been replaced by the default, the '-' and '.' checks
            // below only see an empty old text when the default is empty too.
            if (m_Text_Old == "")
            {
                m_Text_Old = m_DefaultValue;
            }
            //为了无缝连接.Text以外的赋值
            if (this.Text == "")
            {
                // Assigning the default re-enters this handler; the caret is then put after the
                // default so typing continues at its end.
                this.Text = m_DefaultValue;
                this.SelectionStart = m_DefaultValue.Length;
                return;
            }
            //退格键不用处理
            if (m_KeyValue == (int)System.Windows.Forms.Keys.Back)
            {
                // m_KeyValue changes only in KeyDown, so after a backspace any later code
                // assignment also skips the checks until another key goes down.
                return;
            }
            
            //只包含数字
            if (this.OnlyNumber)
            {
                //如果包含负数
                if (this.LessThanZero == true)
                {
                    //减号
                    if (tKeyChar == '-')
                    {
                        //如果原来没有内容
                        if (m_Text_Old == "")
                        {
                            // A lone "-" typed into an empty box is kept as a start of input,
                            // since the double conversion below would reject it.
                            return;
                        }
                    }
                }
                //如果是小数
                if (tKeyChar == '.')
                {
                    //如果小数点不合法
                    if (this.NumericType == NumericTypes.Int16 || this.NumericType == NumericTypes.Int32 || this.NumericType == NumericTypes.Int64)
                    {
                        // Integer types never accept a point: text and caret go back to where they
                        // were before the key.
                        this.Text = m_Text_Old;
                        this.SelectionStart = m_SelectionStart_Old;
                        return;
                    }
                    else
                    {
                        // Lets "." or "-." stand as partial input that the double conversion would
                        // otherwise refuse.
                        if (m_Text_Old == "" || m_Text_Old == "-")
                        {
                            return;
                        }
                    }
                }

                //看所输数据是否合法
                try
                {
                    // Every numeric type must first convert to a double; the integer and Decimal
                    // parses below then enforce format and range, e.g. "40000" fails Int16.Parse
                    // and is rolled back.
                    double newV = System.Convert.ToDouble(this.Text);
                    if (this.LessThanZero == false)
                    {
                        if (newV < 0)
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                            return;
                        }
                    }
                    if (this.NumericType == NumericTypes.Int16)
                    {
                        try
                        {
                            System.Int16.Parse(this.Text);
                        }
                        catch
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                            return;
                        }
                    }
                    if (this.NumericType == NumericTypes.Int32)
                    {
                        try
                        {
                            System.Int32.Parse(this.Text);
                        }
                        catch
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                            return;
                        }
                    }
                    if (this.NumericType == NumericTypes.Int64)
                    {
                        try
                        {
                            System.Int64.Parse(this.Text);
                        }
                        catch
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                            return;
                        }
                    }                    
                    if (this.NumericType == NumericTypes.Decimal)
                    {
                        try
                        {
                            System.Decimal.Parse(this.Text);
                        }
                        catch
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                            return;
                        }
                    }
                }
                catch
                {
                    // Non-numeric text such as "1a" ends up here; unlike the other rollbacks, this
                    // one does not return, so the digit and zero checks still run on the restored
                    // text.
                    this.Text = m_Text_Old;
                    this.SelectionStart = m_SelectionStart_Old;
                }

                //看小数位数是否合法
                if (this.NumericType == NumericTypes.Decimal || this.NumericType == NumericTypes.Double || this.NumericType == NumericTypes.Float)
                {
                    // An empty DecimalDigits means no limit on fractional digits.
                    if (this.DecimalDigits != "")
                    {                        
                        // E.g. with DecimalDigits "2", typing "3.145" is rolled back to "3.14".
                        if (this.IsDecimalDigits(this.Text.Trim()) == false)
                        {
                            this.Text = m_Text_Old;
                            this.SelectionStart = m_SelectionStart_Old;
                        }
                    }
                }

                //去除起始多余的零
                int l1 = 0, l2 = 0;
                l1 = this.Text.Length;
                // Strips leading zeros one at a time, each assignment re-entering this handler:
                // "007" becomes "7" and "00.5" becomes "0.5", but "0.5" stays (point at index 1)
                // and "0" stays. Text starting with "-" is never trimmed.
                while (this.Text !="0" && 
                       ((this.Text.IndexOf(".") > 1 && this.Text.StartsWith("0")) || 
                       (this.Text.IndexOf(".")== -1 && this.Text.StartsWith("0"))))
                {
                    this.Text = this.Text.Substring(1, this.Text.Length - 1);
                }
                l2 = this.Text.Length;
                // After trimming, the caret goes back to its pre-key position, clamped to the
                // shorter text's length.
                if (l2 < l1)
                {
                    if (m_SelectionStart_Old <= this.Text.Length)
                    {
                        this.SelectionStart = m_SelectionStart_Old;
                    }
                    else
                    {
                        this.SelectionStart = this.Text.Length;
                    }
                }
            }
            
        }
        /// <summary>
        /// Second step of a keystroke: captures the caret before the character is inserted, plus
        /// the character TextChanged inspects.
        /// </summary>
        private void TextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            m_SelectionStart_Old = this.SelectionStart;
            m_KeyChar = e.KeyChar;
        }
        /// <summary>
        /// Leaving the box empty puts the default back.
        /// </summary>
        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            if (this.Text == "")
            {
                this.Text = m_DefaultValue;
            }
        }
        /// <summary>
        /// Does the same refill during validation and never cancels it.
        /// </summary>
        private void TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Text == "")
            {
                this.Text = m_DefaultValue;
            }
        }
        #endregion

        #region Public Medthods
        /// <summary>
        /// 看小数位数是否与规定的小数位数一致
        /// </summary>
        /// <param name="valuestr"></param>
        /// <returns></returns>
        private bool IsDecimalDigits(string valuestr)
        {            
            // A point at index 0 (".5") or no point at all counts as within the limit.
            if (valuestr.IndexOf(".") > 0)
            {
                // The substring starts at the point and stops one character short of the end, so
                // its length equals the number of fractional digits: "3.145" gives ".14", length
                // 3.
                valuestr = valuestr.Substring(valuestr.IndexOf("."), valuestr.Length-valuestr.IndexOf(".")-1);
                // DecimalDigits is converted on every call, e.g. 3 digits against a limit of 2
                // returns false.
                if (valuestr.Length <= Convert.ToInt32(this.DecimalDigits))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Text without a fractional part always passes.
            return true;
        }
        #endregion
    }
}
