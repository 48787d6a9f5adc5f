-- Sales: receipts (frFis lines), the bill and the kitchen tickets.

-- VT.YeniFis: the next receipt number. frFisTemp is its counter (emptied with frFis by VT.Sifirla's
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
-- time, which begins with the year (VT.SatisBilgi reads it so). KasiyerId stays NULL until the
-- line is paid (VT.OdemeAl).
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
        INSERT INTO frFis (SubeId, FisNo, UrunId, SatisFiyat, Miktar, MasaId, Tarih, GarsonId, Aciklama,
                           Kuver, Alindi, Ikram, Iptal, Yazdirildi, CariId, Gon, KdvDahil, BolgeNo)
        VALUES (@subeId, @fisNo, @urunid, @urunfiyat, @mik, @masaId, GETDATE(), @garsonId, @aciklama,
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

-- VT.FisMiktar: changes a line's quantity: @tip '+' adds @gelenMiktar, '-' takes it away, any
-- other value sets the quantity to @gelenMiktar.
CREATE PROCEDURE [dbo].[SP_FisMiktar]
    @fisid int,
    @tip nvarchar(10),
    @gelenMiktar decimal(18,3),
    @subeId int
AS
BEGIN
    UPDATE frFis SET Miktar = CASE @tip WHEN N'+' THEN Miktar + @gelenMiktar
                                        WHEN N'-' THEN Miktar - @gelenMiktar
                                        ELSE @gelenMiktar END
    WHERE Id = @fisid AND SubeId = @subeId
    SELECT @@ROWCOUNT
END
GO

-- VT.FisUrunEkle: the kitchen-ticket line (MutfakFisModel) of one receipt line, printed on the
-- product's printer. SalonMasa is "hall - table", or the table alone when @salonGorunmesin.
CREATE PROCEDURE [dbo].[sp_FisEklenenModel]
    @fisId int,
    @salonGorunmesin bit = 0
AS
BEGIN
    SELECT f.Id AS FisId, f.FisNo, ISNULL(m.Masa, N'') AS Masa, ISNULL(s.Salon, N'') AS Salon,
           CASE WHEN @salonGorunmesin = 1 THEN ISNULL(m.Masa, N'') ELSE ISNULL(s.Salon, N'') + N' - ' + ISNULL(m.Masa, N'') END AS SalonMasa,
           ISNULL(g.Ad, N'') AS Garson, u.UrunAdi, f.Miktar, ISNULL(b.Birim, N'') AS Birim, ISNULL(f.Aciklama, N'') AS Aciklama,
           f.Iptal, ISNULL(y.YaziciAdi, N'') AS Yazici, ISNULL(u.YaziciId, 0) AS YaziciId, f.Yazdirildi
    FROM frFis f
    INNER JOIN frUrun u ON u.Id = f.UrunId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    LEFT JOIN frYazici y ON y.Id = u.YaziciId
    LEFT JOIN frKullanici g ON g.Id = f.GarsonId
    LEFT JOIN frMasa m ON m.Id = f.MasaId
    LEFT JOIN frSalon s ON s.Id = m.SalonId
    WHERE f.Id = @fisId
END
GO

-- The same for counter sales (Ayar.BekletteMutfakFisi): a line with no table is the counter's
-- (TEZGAH), a held one carries its held-order table's name.
CREATE PROCEDURE [dbo].[sp_FisEklenenModelTezgah]
    @fisId int,
    @salonGorunmesin bit = 0
AS
BEGIN
    SELECT f.Id AS FisId, f.FisNo, ISNULL(m.Masa, N'TEZGAH') AS Masa, ISNULL(s.Salon, N'TEZGAH') AS Salon,
           ISNULL(m.Masa, N'TEZGAH') AS SalonMasa,
           ISNULL(g.Ad, N'') AS Garson, u.UrunAdi, f.Miktar, ISNULL(b.Birim, N'') AS Birim, ISNULL(f.Aciklama, N'') AS Aciklama,
           f.Iptal, ISNULL(y.YaziciAdi, N'') AS Yazici, ISNULL(u.YaziciId, 0) AS YaziciId, f.Yazdirildi
    FROM frFis f
    INNER JOIN frUrun u ON u.Id = f.UrunId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    LEFT JOIN frYazici y ON y.Id = u.YaziciId
    LEFT JOIN frKullanici g ON g.Id = f.GarsonId
    LEFT JOIN frMasa m ON m.Id = f.MasaId
    LEFT JOIN frSalon s ON s.Id = m.SalonId
    WHERE f.Id = @fisId
END
GO

-- VT.AdisyonModelle: the bill's lines (AdisyonModel): unit price and line total, 0 on a
-- complimentary line; cancelled lines are left out.
CREATE PROCEDURE [dbo].[sp_AdisyonModel]
    @FisNo int,
    @SubeId int
AS
BEGIN
    SELECT f.Id AS FisId, f.UrunId, u.UrunAdi,
           CASE WHEN ISNULL(f.Ikram, 0) = 1 THEN 0 ELSE f.SatisFiyat END AS Fiyat,
           CASE WHEN ISNULL(f.Ikram, 0) = 1 THEN 0 ELSE f.Miktar * f.SatisFiyat END AS Tutar,
           ISNULL(f.BolgeNo, 0) AS BolgeNo, ISNULL(u.Sureli, 0) AS Sureli, f.Tarih
    FROM frFis f
    INNER JOIN frUrun u ON u.Id = f.UrunId
    WHERE f.FisNo = @FisNo AND f.SubeId = @SubeId AND ISNULL(f.Iptal, 0) = 0
    ORDER BY f.Id
END
GO

-- The same for a counter receipt.
CREATE PROCEDURE [dbo].[sp_AdisyonModelTezgah]
    @FisNo int,
    @SubeId int
AS
BEGIN
    EXEC [dbo].[sp_AdisyonModel] @FisNo, @SubeId
END
GO

-- VT.AdisyonYazdirildi: the bill has been printed: its lines are marked printed (so VT.YazdirildiMi
-- and YazdirildiMiFis see them), as are the web app's bill requests (frTabletAdisyon). Returns the
-- number of lines marked.
CREATE PROCEDURE [dbo].[sp_AdisyonYazdirildi]
    @fisNo int,
    @kasiyerid int = 0
AS
BEGIN
    DECLARE @sayi int
    UPDATE frFis SET Yazdirildi = 1 WHERE FisNo = @fisNo AND ISNULL(Iptal, 0) = 0
    SET @sayi = @@ROWCOUNT
    UPDATE frTabletAdisyon SET Yazdirildi = 1 WHERE FisNo = @fisNo
    SELECT @sayi
END
GO

-- VT.MutfakSiparisleriCek: the kitchen orders the waiters have sent (frTabletMutfak, Onaylandi)
-- and that are not printed yet, for one printer (every printer when @YazicimiTipi is empty), of
-- the branch's receipts; they are handed out once: the rows returned are marked printed.
CREATE PROCEDURE [dbo].[sp_MutfakSiparisleri]
    @YazicimiTipi nvarchar(250) = N'',
    @SubeId int
AS
BEGIN
    DECLARE @son int
    SELECT @son = MAX(t.Id) FROM frTabletMutfak t
    WHERE ISNULL(t.Onaylandi, 0) = 1 AND ISNULL(t.Yazdirildi, 0) = 0
      AND (ISNULL(@YazicimiTipi, N'') = N'' OR t.Yazici = @YazicimiTipi)
      AND t.FisNo IN (SELECT FisNo FROM frFis WHERE SubeId = @SubeId)
    SELECT t.* FROM frTabletMutfak t
    WHERE t.Id <= @son AND ISNULL(t.Onaylandi, 0) = 1 AND ISNULL(t.Yazdirildi, 0) = 0
      AND (ISNULL(@YazicimiTipi, N'') = N'' OR t.Yazici = @YazicimiTipi)
      AND t.FisNo IN (SELECT FisNo FROM frFis WHERE SubeId = @SubeId)
    ORDER BY t.Id
    UPDATE frTabletMutfak SET Yazdirildi = 1
    WHERE Id <= @son AND ISNULL(Onaylandi, 0) = 1 AND ISNULL(Yazdirildi, 0) = 0
      AND (ISNULL(@YazicimiTipi, N'') = N'' OR Yazici = @YazicimiTipi)
      AND FisNo IN (SELECT FisNo FROM frFis WHERE SubeId = @SubeId)
END
GO
