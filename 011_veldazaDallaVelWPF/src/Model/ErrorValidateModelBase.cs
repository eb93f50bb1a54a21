/*
 * Validates properties against their data-annotation attributes through IDataErrorInfo. When the
 * binding engine asks the indexer about a property, the indexer reads that property's value by
 * reflection and runs Validator.TryValidateProperty. It then records or clears the property name
 * in a dictionary of failing members. IsValidated reads that dictionary, so it reflects only
 * properties already queried through the indexer; reading it also sets IsSubmitValidation. Error
 * always returns null, so there is no object-level message.
 */
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 简单错误验证Model-基类
    /// 通过封装，实现了字段验证的“业务”规则外置，让“视图模型”与验证规则分离。
    /// </summary>
    public class ErrorValidateModelBase : ViewModelBase, IDataErrorInfo
    {
        private bool _isSubmitValidation = false;
        /// <summary>
        /// 提交验证
        /// </summary>
        public bool IsSubmitValidation
        {
            get
            {
                return this._isSubmitValidation;
            }
            set
            {
                this._isSubmitValidation = value;
                this.NotifyPropertyChanged("IsSubmitValidation");
            }
        }
        /// <summary>
        /// 是否已验证
        /// </summary>
        public bool IsValidated
        {
            get
            {
                // Setting the flag here means that merely checking validity raises a change
                // notification for IsSubmitValidation.
                this.IsSubmitValidation = true;
                if (dataErrors != null && dataErrors.Count > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Keys are failing property names; the values are unused empty strings.
        /// </summary>
        private Dictionary<string, string> dataErrors = new Dictionary<string, string>();
        public string this[string columnName]
        {
            get
            {
                ValidationContext context = new ValidationContext(this, null, null) { MemberName = columnName };
                List<ValidationResult> results = new List<ValidationResult>();
                // GetProperty returns null for a name with no public property, so columnName must
                // name one or this line throws.
                bool isvalid = Validator.TryValidateProperty(this.GetType().GetProperty(columnName).GetValue(this, null), context, results);
                if (results.Count > 0)
                {
                    AddDic(dataErrors, context.MemberName);
                    // Several failed attributes are joined one message per line.
                    return string.Join(Environment.NewLine, results.Select(r => r.ErrorMessage).ToArray());
                }
                else
                {
                    RemoveDic(dataErrors, context.MemberName);
                    return null;
                }
            }
        }

        public string Error
        {
            get
            {
                return null;
            }
        }

        private void RemoveDic(Dictionary<string, string> dics, string dicKey)
        {
            dics.Remove(dicKey);
        }
        private void AddDic(Dictionary<string, string> dics, string dicKey)
        {
            if (!dics.ContainsKey(dicKey))
                dics.Add(dicKey, "");
        }
    }
}
