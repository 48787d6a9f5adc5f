namespace Lib
{
    /// <summary>
    /// The price effect of one extra on a sold receipt line (RaporModel.IlaveHesapla): each row
    /// fills the column of its kind and leaves the others 0.
    /// </summary>
    public class rprIlave
    {
        public decimal IlaveEkleFiyat { get; set; }
        public decimal IlaveCikarFiyat { get; set; }
        public decimal IlaveSabitEkleFiyat { get; set; }
        public decimal IlaveSabitCikarFiyat { get; set; }
    }
}
