-- Reports: the end-of-day Z report (Z.ZCek, Z.ZDetaysizCek and their parts), the sales lists
-- (VT.ListeleFis, VT.ListGununSatislari, VT.ListPosSatis ...), sales by account and profit and
-- loss. Parameters are named as the callers pass them; result columns are those their models read,
-- and the ones of the mobile rows (frZ*Mobil) the report's lines are copied into.
--
-- A sale is a receipt line of the branch dated in the range that is neither cancelled (Iptal) nor
-- complimentary (Ikram) and whose receipt was closed by a cashier (KasiyerId above 0), as
-- RaporModel counts it. Its place is the Tip of its table's hall: 1 table, 2 delivery, anything
-- else (no table, or a held order of a Tip 3 hall) the counter. Payments are frOdeme rows: cash is
-- OdemeTipiId 0, 99 is on account, any other is the Id of the payment type's account (frCari).

-- Z.ZCek, Z.ZDetaysizCek: the header of the Z report. Tezgah, Masa, Paket: sales by place;
-- Iskonto: the discounts (frFisIskonto amounts) of the receipts sold; Toplam: the sales less the
-- discounts; FisSay: the receipts sold; CiroFis: what a receipt comes to on average (Toplam /
-- FisSay); AcikFisSayisi, AcikFisTutari: the receipts of the range still open (their lines less
-- discounts come to more than was paid, as on the tables) and what is still owed on them;
-- IkramToplam: the complimentary lines. A line that is not complimentary counts with its extras
-- (il) as the bill charges them (VT.SatisBilgi): those of its product priced above 0, an Arti one
-- adding Fiyat x Miktar and an Eksi one taking that off unless it comes to more than SatisFiyat.
CREATE PROCEDURE [dbo].[sp_Z]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    ;WITH il AS (
        SELECT fi.FisId, SUM(CASE WHEN i.Arti = 1 THEN i.Fiyat * x.Miktar ELSE 0 END
            - CASE WHEN i.Eksi = 1 AND i.Fiyat * x.Miktar <= x.SatisFiyat THEN i.Fiyat * x.Miktar ELSE 0 END) AS Ilave
        FROM [dbo].[frFisIlave] fi
        INNER JOIN [dbo].[frFis] x ON x.Id = fi.FisId AND x.UrunId = fi.UrunId
        INNER JOIN [dbo].[frIlave] i ON i.Id = fi.IlaveId
        WHERE fi.SubeId = @SubeId AND i.Fiyat > 0
        GROUP BY fi.FisId
    )
    SELECT S.Tezgah, S.Masa, S.Paket, S.Tezgah + S.Masa + S.Paket - I.Iskonto AS Toplam,
        CASE WHEN S.FisSay > 0 THEN (S.Tezgah + S.Masa + S.Paket - I.Iskonto) / S.FisSay ELSE 0 END AS CiroFis,
        S.FisSay, A.AcikFisTutari, A.AcikFisSayisi, S.IkramToplam, I.Iskonto
    FROM (
        SELECT
            ISNULL(SUM(CASE WHEN f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0 AND ISNULL(s.Tip, 0) NOT IN (1, 2) THEN f.SatisFiyat * f.Miktar + ISNULL(il.Ilave, 0) ELSE 0 END), 0) AS Tezgah,
            ISNULL(SUM(CASE WHEN f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0 AND s.Tip = 1 THEN f.SatisFiyat * f.Miktar + ISNULL(il.Ilave, 0) ELSE 0 END), 0) AS Masa,
            ISNULL(SUM(CASE WHEN f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0 AND s.Tip = 2 THEN f.SatisFiyat * f.Miktar + ISNULL(il.Ilave, 0) ELSE 0 END), 0) AS Paket,
            COUNT(DISTINCT CASE WHEN f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0 THEN f.FisNo END) AS FisSay,
            ISNULL(SUM(CASE WHEN f.Ikram = 1 THEN f.SatisFiyat * f.Miktar ELSE 0 END), 0) AS IkramToplam
        FROM [dbo].[frFis] f
        LEFT JOIN [dbo].[frMasa] m ON m.Id = f.MasaId
        LEFT JOIN [dbo].[frSalon] s ON s.Id = m.SalonId
        LEFT JOIN il ON il.FisId = f.Id
        WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND f.Iptal = 0
    ) S
    CROSS JOIN (
        SELECT ISNULL(SUM(i.Tutar), 0) AS Iskonto FROM [dbo].[frFisIskonto] i
        WHERE i.SubeId = @SubeId AND i.Tutar > 0 AND i.FisNo IN (
            SELECT f.FisNo FROM [dbo].[frFis] f
            WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0)
    ) I
    CROSS JOIN (
        SELECT ISNULL(SUM(R.Tutar - R.Iskonto - R.Odenen), 0) AS AcikFisTutari, COUNT(R.FisNo) AS AcikFisSayisi FROM (
            SELECT f.FisNo,
                SUM(CASE WHEN f.Iptal = 0 AND f.Ikram = 0 THEN f.SatisFiyat * f.Miktar + ISNULL(il.Ilave, 0) ELSE 0 END) AS Tutar,
                ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.SubeId = @SubeId AND i.Tutar > 0), 0) AS Iskonto,
                ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId), 0) AS Odenen
            FROM [dbo].[frFis] f
            LEFT JOIN il ON il.FisId = f.Id
            WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
            GROUP BY f.FisNo
        ) R
        WHERE R.Tutar - R.Iskonto > R.Odenen
    ) A
END
GO

-- Z.ZGelirler: the takings by payment type (Tip: Nakit, or the payment type's name), counted as
-- RaporModel.SatisOdemeTipiToplam does: payments on receipts, not on account (99) and not recorded
-- for an account.
CREATE PROCEDURE [dbo].[sp_ZGelir]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT CASE WHEN o.OdemeTipiId = 0 THEN N'Nakit' ELSE ISNULL(c.Ad, N'') END AS Tip, SUM(o.Tutar) AS Tutar
    FROM [dbo].[frOdeme] o
    LEFT JOIN [dbo].[frCari] c ON c.Id = o.OdemeTipiId
    WHERE o.SubeId = @SubeId AND o.Tarih BETWEEN @Bas AND @Bit
      AND o.OdemeTipiId <> 99 AND o.FisNo > 0 AND ISNULL(o.CariId, 0) = 0
    GROUP BY o.OdemeTipiId, c.Ad
END
GO

-- Z.ZGarson: the sales of each waiter (the line's GarsonId), with the receipts they were on.
CREATE PROCEDURE [dbo].[sp_ZGarson]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT g.Ad AS Garson, COUNT(DISTINCT f.FisNo) AS Sayi, SUM(f.SatisFiyat * f.Miktar) AS Tutar
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frKullanici] g ON g.Id = f.GarsonId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
    GROUP BY f.GarsonId, g.Ad
END
GO

-- Z.ZIptalIkramlar: every cancelled (Tip IPTAL) and complimentary (Tip IKRAM) line of the range,
-- with what it would have come to.
CREATE PROCEDURE [dbo].[sp_ZIptalIkram]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT CASE WHEN f.Iptal = 1 THEN N'IPTAL' ELSE N'IKRAM' END AS Tip, ISNULL(u.UrunAdi, N'') AS UrunAdi, f.Tarih,
        ISNULL(f.Aciklama, N'') AS Aciklama, f.Miktar, f.SatisFiyat * f.Miktar AS Tutar,
        ISNULL(m.Masa + N' ' + s.Salon, N'') AS SalonMasa, ISNULL(k.Ad, N'') AS KasiyerAdi, ISNULL(g.Ad, N'') AS GarsonAdi
    FROM [dbo].[frFis] f
    LEFT JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frMasa] m ON m.Id = f.MasaId
    LEFT JOIN [dbo].[frSalon] s ON s.Id = m.SalonId
    LEFT JOIN [dbo].[frKullanici] k ON k.Id = f.KasiyerId
    LEFT JOIN [dbo].[frKullanici] g ON g.Id = f.GarsonId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND (f.Iptal = 1 OR f.Ikram = 1)
    ORDER BY f.Tarih, f.Id
END
GO

-- Z.ZKategoriCirolar: the sales of each product category.
CREATE PROCEDURE [dbo].[sp_ZKategoriCirolar]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT ISNULL(k.Kategori, N'') AS Kategori, SUM(f.SatisFiyat * f.Miktar) AS Tutar
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frKategori] k ON k.Id = u.KategoriId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
    GROUP BY u.KategoriId, k.Kategori
END
GO

-- Z.ZKategoriCirolar: the sales of each subcategory of one category.
CREATE PROCEDURE [dbo].[sp_ZAltKategoriCirolar]
    @SubeId int,
    @Bas datetime,
    @Bit datetime,
    @KategoriId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ISNULL(a.AltKategori, N'') AS AltKategori, SUM(f.SatisFiyat * f.Miktar) AS Tutar
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frAltKategori] a ON a.Id = u.AltKategoriId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0 AND u.KategoriId = @KategoriId
    GROUP BY u.AltKategoriId, a.AltKategori
END
GO

-- Z.ZUrunSatisDetaylar: the quantity and sales of each product (a timed product's quantity is in
-- hours).
CREATE PROCEDURE [dbo].[sp_ZUrunSatislar]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.UrunAdi, ISNULL(u.Sureli, 0) AS Sureli, SUM(f.Miktar) AS Miktar, SUM(f.SatisFiyat * f.Miktar) AS Tutar, ISNULL(b.Birim, N'') AS Birim
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
    GROUP BY f.UrunId, u.UrunAdi, u.Sureli, b.Birim
END
GO

-- Z.ZUrunSatisDetaylarForExcel: the same for each product and price (Fiyat), with its category.
CREATE PROCEDURE [dbo].[sp_ZUrunSatislarForExcel]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.UrunAdi, ISNULL(k.Kategori, N'') AS Kategori, ISNULL(u.Sureli, 0) AS Sureli, f.SatisFiyat AS Fiyat,
        SUM(f.Miktar) AS Miktar, SUM(f.SatisFiyat * f.Miktar) AS Tutar
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frKategori] k ON k.Id = u.KategoriId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
    GROUP BY f.UrunId, u.UrunAdi, k.Kategori, u.Sureli, f.SatisFiyat
END
GO

-- Z.ZAcikHesapSatislar: the lines sold on account: those of receipts with an account that were
-- paid on account (OdemeTipiId 99), by account.
CREATE PROCEDURE [dbo].[sp_ZAcikHesapSatislar]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.Ad AS CariAdi, f.Tarih, ISNULL(u.UrunAdi, N'') AS UrunAdi, f.Miktar, f.SatisFiyat * f.Miktar AS Tutar
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frCari] c ON c.Id = f.CariId
    LEFT JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND f.Iptal = 0 AND f.Ikram = 0
      AND EXISTS (SELECT o.Id FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId AND o.OdemeTipiId = 99)
    ORDER BY c.Ad, f.Tarih, f.Id
END
GO

-- Z.ZMasraflar: the expenses paid from the cash book (frKasaHareket FisTipiId 1, whose KaynakId is
-- the expense type): Tip is Nakit, or the payment type's name.
CREATE PROCEDURE [dbo].[sp_ZMasraf]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT h.Tarih, CASE WHEN h.OdemeTipiId = 0 THEN N'Nakit' ELSE ISNULL(o.Ad, N'') END AS Tip,
        ISNULL(h.Aciklama, N'') AS Aciklama, h.Tutar, ISNULL(t.MasrafTipi, N'') AS MasrafTipi
    FROM [dbo].[frKasaHareket] h
    LEFT JOIN [dbo].[frMasrafTipi] t ON t.Id = h.KaynakId
    LEFT JOIN [dbo].[frCari] o ON o.Id = h.OdemeTipiId
    WHERE h.SubeId = @SubeId AND h.Tarih BETWEEN @Bas AND @Bit AND h.FisTipiId = 1
END
GO

-- Z.ZCariGelirler: the collections from accounts in the cash book (FisTipiId 2, incoming, KaynakId
-- the account): Tip is Nakit, or the name of the box or payment type it went to.
CREATE PROCEDURE [dbo].[sp_ZCariGelirler]
    @SubeId int,
    @Bas datetime,
    @Bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT h.Tarih, ISNULL(c.Ad, N'') AS CariAdi, h.Tutar, ISNULL(h.Aciklama, N'') AS Aciklama,
        CASE WHEN h.OdemeTipiId = 0 THEN N'Nakit' ELSE ISNULL(o.Ad, N'') END AS Tip
    FROM [dbo].[frKasaHareket] h
    LEFT JOIN [dbo].[frCari] c ON c.Id = h.KaynakId
    LEFT JOIN [dbo].[frCari] o ON o.Id = h.OdemeTipiId
    WHERE h.SubeId = @SubeId AND h.Tarih BETWEEN @Bas AND @Bit AND h.FisTipiId = 2 AND h.IsGiris = 1
END
GO

-- VT.ListelePosIslem: the day's stock operations at the till, each at the product's counter
-- price: what was produced, used by staff, wasted (Fire) or left over (frUretim), the
-- complimentary lines (İkram) and the receipts written to an account without payment or invoice
-- (Cari Transfer), at their price.
CREATE PROCEDURE [dbo].[sp_PosIslemleri]
    @trh datetime,
    @sb int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @bas datetime, @bit datetime
    SET @bas = CAST(CAST(@trh AS date) AS datetime)
    SET @bit = DATEADD(second, -1, DATEADD(day, 1, @bas))
    SELECT T.Islem, T.UrunId, ISNULL(u.UrunAdi, N'') AS UrunAdi, T.Miktar, T.Fiyat, T.Miktar * T.Fiyat AS Tutar FROM (
        SELECT CASE WHEN r.Miktar > 0 THEN N'Üretim' WHEN r.Personel > 0 THEN N'Personel' WHEN r.Fire > 0 THEN N'Fire' ELSE N'Kalan' END AS Islem,
            r.UrunId, ISNULL(r.Miktar, 0) + ISNULL(r.Personel, 0) + ISNULL(r.Fire, 0) + ISNULL(r.Kalan, 0) AS Miktar,
            ISNULL((SELECT p.TezgahFiyat FROM [dbo].[frUrun] p WHERE p.Id = r.UrunId), 0) AS Fiyat
        FROM [dbo].[frUretim] r
        WHERE r.SubeId = @sb AND r.Tarih BETWEEN @bas AND @bit
        UNION ALL
        SELECT N'İkram', f.UrunId, f.Miktar, f.SatisFiyat FROM [dbo].[frFis] f
        WHERE f.SubeId = @sb AND f.Tarih BETWEEN @bas AND @bit AND f.Iptal = 0 AND f.Ikram = 1
        UNION ALL
        SELECT N'Cari Transfer', f.UrunId, f.Miktar, f.SatisFiyat FROM [dbo].[frFis] f
        WHERE f.SubeId = @sb AND f.Tarih BETWEEN @bas AND @bit AND f.Iptal = 0 AND f.Ikram = 0
          AND f.CariId > 0 AND f.Seri = N'' AND f.Sira = N''
          AND NOT EXISTS (SELECT o.Id FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @sb)
    ) T
    LEFT JOIN [dbo].[frUrun] u ON u.Id = T.UrunId
END
GO

-- VT.ListeleFis: the receipts sold in the range (of one account, or all with @CariId 0), one row
-- each: its table (HIZLI SATIS without one) and hall type, account, invoice number, what it comes
-- to less its percentage (YuzdeIsk) and fixed (TutarIsk) discounts, and what was paid on it in cash
-- (Nakit) and by card (Pos).
CREATE PROCEDURE [dbo].[sp_ListSatisFis]
    @SubeId int,
    @Bas datetime,
    @Bit datetime,
    @CariId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT R.FisNo, R.Tarih, CASE WHEN ISNULL(s.Tip, 0) = 0 THEN N'HIZLI SATIS' ELSE m.Masa END AS Masa, ISNULL(s.Tip, 0) AS MasaTip,
        R.CariId, ISNULL(c.Ad, N'') AS Cari, R.Seri, R.Sira, R.YuzdeIsk, R.TutarIsk, R.Tutar - R.YuzdeIsk - R.TutarIsk AS Tutar,
        ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = R.FisNo AND o.SubeId = @SubeId AND o.OdemeTipiId = 0 AND o.CariId = 0), 0) AS Nakit,
        ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = R.FisNo AND o.SubeId = @SubeId AND o.OdemeTipiId > 0 AND o.OdemeTipiId <> 99 AND o.CariId = 0), 0) AS Pos
    FROM (
        SELECT f.FisNo, MAX(f.Tarih) AS Tarih, MAX(f.MasaId) AS MasaId, MAX(f.CariId) AS CariId, MAX(f.Seri) AS Seri, MAX(f.Sira) AS Sira,
            SUM(CASE WHEN f.Ikram = 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END) AS Tutar,
            ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.Yuzde = 1 AND i.Tutar > 0 AND i.SubeId = @SubeId), 0) AS YuzdeIsk,
            ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.Yuzde = 0 AND i.Tutar > 0 AND i.SubeId = @SubeId), 0) AS TutarIsk
        FROM [dbo].[frFis] f
        WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND f.Iptal = 0 AND ISNULL(f.KasiyerId, 0) > 0
        GROUP BY f.FisNo
    ) R
    LEFT JOIN [dbo].[frMasa] m ON m.Id = R.MasaId
    LEFT JOIN [dbo].[frSalon] s ON s.Id = m.SalonId
    LEFT JOIN [dbo].[frCari] c ON c.Id = R.CariId
    WHERE @CariId = 0 OR R.CariId = @CariId
    ORDER BY R.Tarih, R.FisNo
END
GO

-- VT.ListeleFisSilinen: the receipts whose lines were deleted in the range (frFisTemps, one row a
-- receipt, dated when it was deleted), of one account by name or all with @CariId 0. The deleted
-- lines carry no branch, so @SubeId does not narrow them.
CREATE PROCEDURE [dbo].[sp_ListSatisFisSilinen]
    @SubeId int,
    @Bas datetime,
    @Bit datetime,
    @CariId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.FisNo, MAX(t.SilinmeTarihi) AS Tarih, MAX(t.SalonMasa) AS Masa, MAX(t.CariAdi) AS Cari, MAX(t.GarsonAdi) AS Garson,
        SUM(t.Fiyat * t.Miktar) AS Tutar
    FROM [dbo].[frFisTemps] t
    WHERE t.SilinmeTarihi BETWEEN @Bas AND @Bit
      AND (@CariId = 0 OR t.CariAdi = (SELECT c.Ad FROM [dbo].[frCari] c WHERE c.Id = @CariId))
    GROUP BY t.FisNo
    ORDER BY MAX(t.SilinmeTarihi), t.FisNo
END
GO

-- VT.ListGununSatislari, VT.ListGununAlislari: the lines sold in the range (of one account, or all
-- with @CariId 0), with product, unit, account, table and waiter; Tutar is 0 on a complimentary
-- line.
CREATE PROCEDURE [dbo].[sp_ListGununSatislari]
    @SubeId int,
    @Bas datetime,
    @Bit datetime,
    @CariId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.*, ISNULL(u.UrunAdi, N'') AS UrunAdi, ISNULL(b.Birim, N'') AS Birim, ISNULL(c.Ad, N'') AS Cari,
        ISNULL(m.Masa, N'') AS Masa, ISNULL(g.Ad, N'') AS Garson,
        CASE WHEN f.Ikram = 1 THEN 0 ELSE f.SatisFiyat * f.Miktar END AS Tutar
    FROM [dbo].[frFis] f
    LEFT JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    LEFT JOIN [dbo].[frCari] c ON c.Id = f.CariId
    LEFT JOIN [dbo].[frMasa] m ON m.Id = f.MasaId
    LEFT JOIN [dbo].[frKullanici] g ON g.Id = f.GarsonId
    WHERE f.SubeId = @SubeId AND f.Tarih BETWEEN @Bas AND @Bit AND f.Iptal = 0 AND ISNULL(f.KasiyerId, 0) > 0
      AND (@CariId = 0 OR f.CariId = @CariId)
    ORDER BY f.Tarih, f.Id
END
GO

-- VT.ListPosSatis (@turu 'pos'), VT.ListFatSatis ('fat'): the receipts sold in the range, one row
-- each: those not turned into an invoice (empty Seri and Sira) or those that were.
CREATE PROCEDURE [dbo].[sp_ListSatisPosFatura]
    @d1 datetime,
    @d2 datetime,
    @id int,
    @turu nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.FisNo, MAX(f.Tarih) AS Tarih, f.CariId, ISNULL(c.Ad, N'') AS Cari, f.Seri, f.Sira, SUM(f.SatisFiyat * f.Miktar) AS Tutar
    FROM [dbo].[frFis] f
    LEFT JOIN [dbo].[frCari] c ON c.Id = f.CariId
    WHERE f.SubeId = @id AND f.Tarih BETWEEN @d1 AND @d2
      AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
      AND (CASE WHEN f.Seri = N'' AND f.Sira = N'' THEN N'pos' ELSE N'fat' END) = @turu
    GROUP BY f.FisNo, f.CariId, c.Ad, f.Seri, f.Sira
    ORDER BY MAX(f.Tarih), f.FisNo
END
GO

-- VT.CariGunlukSatislar: what each account bought (@cins 2) or sold to us (@cins 1) on each day,
-- by product: the lines of sales or purchase invoices (frFatura.Tip = @cins, a return counting
-- against) and, for sales, the receipt lines sold to an account and not invoiced.
CREATE PROCEDURE [dbo].[sp_ListCariGunlukSatis]
    @d1 datetime,
    @d2 datetime,
    @id int,
    @cins int
AS
BEGIN
    SET NOCOUNT ON
    SELECT T.Tarih, T.CariId, ISNULL(c.Ad, N'') AS CariAdi, ISNULL(u.UrunAdi, N'') AS UrunAdi, ISNULL(b.Birim, N'') AS Birim,
        SUM(T.Miktar) AS Miktar, SUM(T.Tutar) AS Tutar
    FROM (
        SELECT CAST(a.Tarih AS date) AS Tarih, a.CariId, d.UrunId, d.BirimId,
            (CASE WHEN a.Iade = 1 THEN -1 ELSE 1 END) * d.Miktar AS Miktar,
            (CASE WHEN a.Iade = 1 THEN -1 ELSE 1 END) * d.Miktar * d.Fiyat AS Tutar
        FROM [dbo].[frFaturaDetay] d
        INNER JOIN [dbo].[frFatura] a ON a.Id = d.FaturaId
        WHERE a.SubeId = @id AND a.Tip = @cins AND a.Tarih BETWEEN @d1 AND @d2
        UNION ALL
        SELECT CAST(f.Tarih AS date), f.CariId, f.UrunId, p.BirimId, f.Miktar, f.SatisFiyat * f.Miktar
        FROM [dbo].[frFis] f
        INNER JOIN [dbo].[frUrun] p ON p.Id = f.UrunId
        WHERE @cins = 2 AND f.SubeId = @id AND f.Tarih BETWEEN @d1 AND @d2 AND f.CariId > 0
          AND f.Iptal = 0 AND f.Ikram = 0 AND f.Seri = N'' AND f.Sira = N''
    ) T
    LEFT JOIN [dbo].[frCari] c ON c.Id = T.CariId
    LEFT JOIN [dbo].[frUrun] u ON u.Id = T.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = T.BirimId
    GROUP BY T.Tarih, T.CariId, c.Ad, T.UrunId, u.UrunAdi, b.Birim
    ORDER BY T.Tarih, c.Ad, u.UrunAdi
END
GO

-- VT.RprCariSatis: every account with what it bought (receipt lines to it not invoiced, and sales
-- invoices), sold to us (purchase invoices), paid in (Gelir) and was paid (Gider) in the cash book,
-- and its bank charges (Masraf), in the branch and range. PosNakit is filled by the caller.
CREATE PROCEDURE [dbo].[sp_ListCariSatisRaporu]
    @bas datetime,
    @bit datetime,
    @subeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.Id AS CariId, c.Ad AS CariAdi,
        ISNULL((SELECT SUM(f.SatisFiyat * f.Miktar) FROM [dbo].[frFis] f WHERE f.CariId = c.Id AND f.SubeId = @subeId AND f.Tarih BETWEEN @bas AND @bit
            AND f.Iptal = 0 AND f.Ikram = 0 AND f.Seri = N'' AND f.Sira = N''), 0)
        + ISNULL((SELECT SUM(CASE WHEN a.Iade = 1 THEN -a.ToplamTutar ELSE a.ToplamTutar END) FROM [dbo].[frFatura] a
            WHERE a.CariId = c.Id AND a.Tip = 2 AND a.SubeId = @subeId AND a.Tarih BETWEEN @bas AND @bit), 0) AS SatisTutari,
        ISNULL((SELECT SUM(CASE WHEN a.Iade = 1 THEN -a.ToplamTutar ELSE a.ToplamTutar END) FROM [dbo].[frFatura] a
            WHERE a.CariId = c.Id AND a.Tip = 1 AND a.SubeId = @subeId AND a.Tarih BETWEEN @bas AND @bit), 0) AS AlisTutari,
        ISNULL((SELECT SUM(h.Tutar) FROM [dbo].[frKasaHareket] h WHERE h.KaynakId = c.Id AND h.FisTipiId = 2 AND h.IsGiris = 1
            AND h.SubeId = @subeId AND h.Tarih BETWEEN @bas AND @bit), 0) AS Gelir,
        ISNULL((SELECT SUM(h.Tutar) FROM [dbo].[frKasaHareket] h WHERE h.KaynakId = c.Id AND h.FisTipiId = 2 AND h.IsGiris = 0
            AND h.SubeId = @subeId AND h.Tarih BETWEEN @bas AND @bit), 0) AS Gider,
        ISNULL((SELECT SUM(k.Tutar) FROM [dbo].[frBankaHareket] k WHERE k.KaynakId = c.Id AND k.Masraf = 1
            AND k.SubeId = @subeId AND k.Tarih BETWEEN @bas AND @bit), 0) AS Masraf,
        0 AS PosNakit
    FROM [dbo].[frCari] c
    ORDER BY c.Ad, c.Id
END
GO

-- VT.ListRprKarZarar: profit and loss of each product sold in the range: its sales, their cost at
-- the product's last purchase price up to @bit (purchase invoice lines; 0 without one) and the
-- difference.
CREATE PROCEDURE [dbo].[sp_rprKarZarar]
    @bas datetime,
    @bit datetime,
    @sube int
AS
BEGIN
    SET NOCOUNT ON
    SELECT T.UrunId, T.UrunAdi, T.Miktar, T.Satis, T.Miktar * T.BirimMaliyet AS Maliyet, T.Satis - T.Miktar * T.BirimMaliyet AS Kar FROM (
        SELECT f.UrunId, u.UrunAdi, SUM(f.Miktar) AS Miktar, SUM(f.SatisFiyat * f.Miktar) AS Satis,
            ISNULL((SELECT TOP 1 d.Fiyat FROM [dbo].[frFaturaDetay] d INNER JOIN [dbo].[frFatura] a ON a.Id = d.FaturaId
                WHERE d.UrunId = f.UrunId AND a.Tip = 1 AND a.Tarih <= @bit ORDER BY a.Tarih DESC, d.Id DESC), 0) AS BirimMaliyet
        FROM [dbo].[frFis] f
        INNER JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
        WHERE f.SubeId = @sube AND f.Tarih BETWEEN @bas AND @bit
          AND f.Iptal = 0 AND f.Ikram = 0 AND ISNULL(f.KasiyerId, 0) > 0
        GROUP BY f.UrunId, u.UrunAdi
    ) T
    ORDER BY T.UrunAdi
END
GO
