/*
 * Seeds a database in one pass through Lib's VT and DB calls. Each insert returns an id that a
 * later step needs: the hall id for the tables, the category ids for the subcategory and the
 * products, and the product ids for the extras. The steps must therefore keep this order. The run
 * ends by reading back tables, categories and waiters and printing their counts.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Lib;

// The library's example: through its own calls, names the main branch and gives it a waiter, a hall
// with tables and a small menu, so that the waiters' web app has something to serve.
//   mono ornek/bin/Debug/net48/Ornek.exe ["connection string"]
class Program
{
    static void Main(string[] args)
    {
        // When a first command-line argument is given, it replaces the built-in connection string.
        string baglanti = args.Length > 0 ? args[0] : "Data Source=.,14330;Initial Catalog=Garson;User ID=sa;Password=garson";
        var con = new SqlConnection(baglanti);

        // First throws if no branch has MasterSube set, so the run stops before anything is
        // written.
        frCari sube = VT.ListSube(con).First(u => u.MasterSube);
        sube.Ad = "Merkez Şube";
        DB.EkleCari(con, sube);
        Ayar.SubeId = sube.Id;

        DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1234", YetkiTipi = 4, Aktif = true, SubeId = sube.Id });

        int salonId = DB.EkleSalon(con, new frSalon { Salon = "Bahçe", Tip = 1, SiraNo = 1, SubeId = sube.Id });
        // Adds six tables, named Masa 1 to Masa 6, all under the new hall.
        for (int i = 1; i <= 6; i++)
            DB.EkleMasa(con, new frMasa { Masa = "Masa " + i, SalonId = salonId, SubeId = sube.Id });

        int icecekler = DB.EkleKategori(con, new frKategori { Kategori = "İçecekler", Aktif = true });
        int sicak = DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Sıcak", KategoriId = icecekler, Aktif = true });
        int yemekler = DB.EkleKategori(con, new frKategori { Kategori = "Yemekler", Aktif = true });

        // Urun returns the new product id; only Çay and Köfte keep theirs, because only they get
        // extras below.
        int cay = Urun(con, "Çay", 5, icecekler, sicak);
        Urun(con, "Kahve", 12, icecekler, sicak);
        Urun(con, "Ayran", 8, icecekler, 0);
        int kofte = Urun(con, "Köfte", 60, yemekler, 0);
        DB.EkleUrunIlave(con, new frIlave { UrunId = cay, IlaveAdi = "Limon", Fiyat = 1 });
        DB.EkleUrunIlave(con, new frIlave { UrunId = kofte, IlaveAdi = "Acılı", Fiyat = 0 });
        DB.EkleUrunIlave(con, new frIlave { UrunId = kofte, IlaveAdi = "Ekstra pilav", Fiyat = 15 });

        Console.WriteLine("Şube {0}: {1} masa, {2} kategori, {3} garson", sube.Ad,
            VT.Masalar(con, sube.Id, salonId).Count, VT.KategDoldur(con).Count, VT.Garsonlar(con).Count);
    }

    static int Urun(SqlConnection con, string ad, decimal fiyat, int kategoriId, int altKategoriId)
    {
        return DB.EkleUrun(con, new frUrun
        {
            UrunAdi = ad, MasaFiyat = fiyat, TezgahFiyat = fiyat, PaketFiyat = fiyat,
            KategoriId = kategoriId, AltKategoriId = altKategoriId, Aktif = true, Pos = true
        });
    }
}
