/*
 * Adapts a UserInfo for binding in student lists. Each property reads and writes straight through
 * to the wrapped object and raises a change notification on write, so the UserInfo holds all the
 * state. The wrapped object is fixed at construction because the UserInfo property has no setter.
 * FullName is read-only here, and CommandRemoveGroup is assigned by whatever code builds the list.
 */
using veldaza.DallaVel.Model.WebModel2;
using veldaza.DallaVel.WPF.ViewModel;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model
{
    public class StudentInfo : ViewModelBase
    {
        private UserInfo _userInfo;
        public UserInfo UserInfo
        {
            get { return _userInfo; }
        }
        /// <summary>
        /// A null userInfo is accepted here, but it makes every property access except UserInfo
        /// throw a NullReferenceException.
        /// </summary>
        public StudentInfo(UserInfo userInfo)
        {
            _userInfo = userInfo;
        }

        public ICommand CommandRemoveGroup { get; set; }

        public long Id
        {
            get { return _userInfo.Id; }
            set { _userInfo.Id = value; this.RaisePropertyChanged("Id"); }
        }

        public string AuthenticationSource
        {
            get { return _userInfo.AuthenticationSource; }
            set { _userInfo.AuthenticationSource = value; this.RaisePropertyChanged("AuthenticationSource"); }
        }

        public string EmailAddress
        {
            get { return _userInfo.EmailAddress; }
            set { _userInfo.EmailAddress = value; this.RaisePropertyChanged("EmailAddress"); }
        }

        public string EmailConfirmationCode
        {
            get { return _userInfo.EmailConfirmationCode; }
            set { _userInfo.EmailConfirmationCode = value; this.RaisePropertyChanged("EmailConfirmationCode"); }
        }

        /// <summary>
        /// Read-only here, and no FullName notification is raised when Name or Surname change
        /// through this wrapper.
        /// </summary>
        public string FullName
        {
            get { return _userInfo.FullName; }
        }

        public bool IsActive
        {
            get { return _userInfo.IsActive; }
            set { _userInfo.IsActive = value; this.RaisePropertyChanged("IsActive"); }
        }

        public bool IsEmailConfirmed
        {
            get { return _userInfo.IsEmailConfirmed; }
            set { _userInfo.IsEmailConfirmed = value; this.RaisePropertyChanged("IsEmailConfirmed"); }
        }

        public string Name
        {
            get { return _userInfo.Name; }
            set { _userInfo.Name = value; this.RaisePropertyChanged("Name"); }
        }

        public string Password
        {
            get { return _userInfo.Password; }
            set { _userInfo.Password = value; this.RaisePropertyChanged("Password"); }
        }

        public string PasswordResetCode
        {
            get { return _userInfo.PasswordResetCode; }
            set { _userInfo.PasswordResetCode = value; this.RaisePropertyChanged("PasswordResetCode"); }
        }

        public string Surname
        {
            get { return _userInfo.Surname; }
            set { _userInfo.Surname = value; this.RaisePropertyChanged("Surname"); }
        }
    }
}
