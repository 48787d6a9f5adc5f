-- Sales: receipts (frFis lines), the bill and the kitchen tickets.

-- VT.YeniFis: the next receipt number. frFisTemp is its counter (emptied with frFis by VT.18's
-- truncate list); a number is never handed out twice, even before its first line is sold.
CREATE PROCEDURE [dbo].[SP_YeniFis]
AS
BEGIN
    INSERT INTO frFisTemp DEFAULT VALUES
    SELECT CAST(SCOPE_IDENTITY() AS int)
END
GO

-- VT.Sat: sells a product on a receipt and returns the line's Id. With @ustuneEkle the quantity
-- goes onto an open line of the same product, price, note and region (not paid, printed,
-- cancelled or complimentary) when there is one. A timed (Sureli) product's note is its start
-- time, which begins with the year (VT.SatisBilgi reads it so).
CREATE PROCEDURE [dbo].[SP_FisEkle]
    @urunid int,
    @urunfiyat decimal(18,3),
    @fisNo int,
    @masaId int,
    @garsonId int,
    @ustuneEkle bit = 0,
    @mik decimal(18,3),
    @aciklama nvarchar(max) = N'',
    @subeId int,
    @bolge int = 0
AS
BEGIN
    DECLARE @id int
    SET @aciklama = ISNULL(@aciklama, N'')
    IF (SELECT ISNULL(Sureli, 0) FROM frUrun WHERE Id = @urunid) = 1
        SET @aciklama = CONVERT(nvarchar(19), GETDATE(), 120)
    IF @ustuneEkle = 1
        SELECT TOP 1 @id = Id FROM frFis
        WHERE FisNo = @fisNo AND SubeId = @subeId AND UrunId = @urunid AND SatisFiyat = @urunfiyat
          AND ISNULL(Aciklama, N'') = @aciklama AND ISNULL(BolgeNo, 0) = @bolge
          AND ISNULL(Alindi, 0) = 0 AND ISNULL(Yazdirildi, 0) = 0 AND ISNULL(Iptal, 0) = 0 AND ISNULL(Ikram, 0) = 0
        ORDER BY Id
    IF @id IS NOT NULL
        UPDATE frFis SET Miktar = Miktar + @mik WHERE Id = @id
    ELSE
    BEGIN
        INSERT INTO frFis (SubeId, FisNo, UrunId, SatisFiyat, Miktar, MasaId, Tarih, GarsonId, KasiyerId, Aciklama,
                           Kuver, Alindi, Ikram, Iptal, Yazdirildi, CariId, Gon, KdvDahil, BolgeNo)
        VALUES (@subeId, @fisNo, @urunid, @urunfiyat, @mik, @masaId, GETDATE(), @garsonId, 0, @aciklama,
                0, 0, 0, 0, 0, 0, 0, 0, @bolge)
        SET @id = SCOPE_IDENTITY()
    END
    SELECT @id
END
GO

-- VT.SatisBilgi (and KuverHesapla, OdemeAl): the live lines of a bill (cancelled ones are listed
-- by VT.FisIptalleri) with the product's and table's names. Tutar is 0 on a complimentary line;
-- Odenen is the Tutar of a paid (Alindi) line. Aciklama is never NULL (KuverHesapla and the timed
-- lines call StartsWith on it). @cariId, @if01 and @if02 are taken as the caller sends them.
CREATE PROCEDURE [dbo].[SP_SatisBilgi]
    @fisNo int,
    @subeId int,
    @cariId int = 0,
    @if01 int = 0,
    @if02 int = 0
AS
BEGIN
    SELECT f.Id, f.SubeId, f.FisNo, f.UrunId, f.SatisFiyat, f.Miktar, f.MasaId, f.Tarih, f.GarsonId, f.KasiyerId,
           ISNULL(f.Aciklama, N'') AS Aciklama, f.Kuver, f.Alindi, f.Ikram, f.Iptal, f.Yazdirildi, f.CariId, f.Gon,
           f.Seri, f.Sira, f.KdvDahil, ISNULL(f.BolgeNo, 0) AS BolgeNo,
           u.UrunAdi, u.KategoriId, ISNULL(k.Kategori, N'') AS Kategori, u.BirimId, ISNULL(b.Birim, N'') AS Birim,
           ISNULL(kd.Oran, 0) AS KdvOran, u.EkFiyat1, u.EkFiyat2, u.EkFiyat3, u.EkFiyat4, u.EkFiyat5, u.EkFiyat6,
           ISNULL(u.Tartim, 0) AS Tartim, ISNULL(u.Sureli, 0) AS Sureli, ISNULL(u.Kuversiz, 0) AS Kuversiz,
           ISNULL(g.Ad, N'') AS Garson, ISNULL(m.Masa, N'') AS Masa, ISNULL(s.Tip, 0) AS MasaTip, ISNULL(c.Ad, N'') AS Cari,
           CASE WHEN ISNULL(f.Ikram, 0) = 1 THEN 0 ELSE f.Miktar * f.SatisFiyat END AS Tutar,
           CASE WHEN ISNULL(f.Ikram, 0) = 0 AND ISNULL(f.Alindi, 0) = 1 THEN f.Miktar * f.SatisFiyat ELSE 0 END AS Odenen
    FROM frFis f
    INNER JOIN frUrun u ON u.Id = f.UrunId
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    LEFT JOIN frKdv kd ON kd.Id = u.KdvId
    LEFT JOIN frKullanici g ON g.Id = f.GarsonId
    LEFT JOIN frMasa m ON m.Id = f.MasaId
    LEFT JOIN frSalon s ON s.Id = m.SalonId
    LEFT JOIN frCari c ON c.Id = f.CariId
    WHERE f.FisNo = @fisNo AND f.SubeId = @subeId AND ISNULL(f.Iptal, 0) = 0
    ORDER BY f.Id
END
GO
