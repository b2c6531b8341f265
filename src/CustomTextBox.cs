using System.Windows.Forms;

namespace DriveRecorderViewer
{
    /// <summary>
    /// 入力文字を制限するテキストボックス
    /// </summary>
    public class CustomTextBox : TextBox
    {
        /// <summary>
        /// 入力を許可する文字の種類
        /// </summary>
        public enum CharacterType
        {
            /// <summary>数字のみ</summary>
            Disit
        }

        private CharacterType permitChars = CharacterType.Disit;

        public CharacterType PermitChars
        {
            get { return permitChars; }
            set { permitChars = value; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Digits and editing keys (backspace, Ctrl+C/V/X and the like) are let through.
            if (permitChars == CharacterType.Disit && !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
