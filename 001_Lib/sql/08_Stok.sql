-- Stock: movements, stock on hand and counts, production, recipes and their cost, crates (koli) and
-- trays (tepsi), serial-number tracking.
--
-- A product's stock in a branch is its last count (frSayim.YeniMiktar) and the movements after it:
-- purchases in, sales (till receipts and sales invoices) out, returns the other way, and for each
-- sale of a product with a recipe (frReceteDetay) its ingredients out in the recipe's proportion.
-- Movement Tip 1 is an entry and 2 an exit; EvrakTipi is 1 for a till receipt, else the invoice's.

-- The movements dated from @bas to @bit of one branch (every branch with 0), put into the caller's
-- #hareket; Satis marks a sale, Recete an ingredient used by one. For sp_StokHareket,
-- sp_getKullanilanForStokEkstre, sp_ListStokHareket and sp_ListStokSay.
CREATE PROCEDURE [dbo].[sp_StokHareketDoldur]
    @bas datetime,
    @bit datetime,
    @subeId int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO #hareket (Tarih, SubeId, UrunId, Tip, EvrakTipi, Miktar, Fiyat, Aciklama, Satis, Recete)
    SELECT f.Tarih, f.SubeId, fd.UrunId,
           CASE WHEN (f.Tip = 1 AND ISNULL(f.Iade, 0) = 0) OR (f.Tip = 2 AND ISNULL(f.Iade, 0) = 1) THEN 1 ELSE 2 END,
           f.EvrakTipi, fd.Miktar, fd.Fiyat, ISNULL(c.Ad, N''), CASE WHEN f.Tip = 2 THEN 1 ELSE 0 END, 0
    FROM [dbo].[frFaturaDetay] fd
    INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
    LEFT JOIN [dbo].[frCari] c ON c.Id = f.CariId
    WHERE f.Tarih BETWEEN @bas AND @bit AND (@subeId = 0 OR f.SubeId = @subeId)

    INSERT INTO #hareket (Tarih, SubeId, UrunId, Tip, EvrakTipi, Miktar, Fiyat, Aciklama, Satis, Recete)
    SELECT f.Tarih, f.SubeId, f.UrunId, 2, 1, f.Miktar, f.SatisFiyat, N'Fiş ' + CAST(f.FisNo AS nvarchar(20)), 1, 0
    FROM [dbo].[frFis] f
    WHERE ISNULL(f.Iptal, 0) = 0 AND f.UrunId > 0 AND f.Tarih BETWEEN @bas AND @bit AND (@subeId = 0 OR f.SubeId = @subeId)

    INSERT INTO #hareket (Tarih, SubeId, UrunId, Tip, EvrakTipi, Miktar, Fiyat, Aciklama, Satis, Recete)
    SELECT h.Tarih, h.SubeId, rd.KullanilanUrunId, h.Tip, h.EvrakTipi, h.Miktar * rd.KullanilanMiktar / rd.OrjMiktar, 0, u.UrunAdi, 0, 1
    FROM #hareket h
    INNER JOIN [dbo].[frReceteDetay] rd ON rd.OrjUrunId = h.UrunId
    INNER JOIN [dbo].[frUrun] u ON u.Id = h.UrunId
    WHERE h.Satis = 1 AND rd.OrjMiktar <> 0
END
GO

-- VT.StokHareketleri (@Bas, @Bit: every branch and product) and VT.ListStokEkstre (one product of
-- one branch): the movements of the period, oldest first, without the ingredients used.
CREATE PROCEDURE [dbo].[sp_StokHareket]
    @bas datetime,
    @bit datetime,
    @subeId int = 0,
    @urunId int = 0
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #hareket (Tarih datetime, SubeId int, UrunId int, Tip int, EvrakTipi int, Miktar decimal(18,3),
                           Fiyat decimal(18,3), Aciklama nvarchar(max), Satis bit, Recete bit)
    EXEC [dbo].[sp_StokHareketDoldur] @bas, @bit, @subeId
    SELECT h.Tarih, h.SubeId, h.UrunId, u.UrunAdi, b.Birim, h.Tip, h.EvrakTipi, h.Miktar, h.Fiyat, h.Aciklama
    FROM #hareket h
    INNER JOIN [dbo].[frUrun] u ON u.Id = h.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE h.Recete = 0 AND (@urunId = 0 OR h.UrunId = @urunId)
    ORDER BY h.Tarih
END
GO

-- VT.ListStokEkstre: what the product's stock statement adds to sp_StokHareket, the product used by
-- the recipes of the products sold in the period; Aciklama names the product sold.
CREATE PROCEDURE [dbo].[sp_getKullanilanForStokEkstre]
    @bas datetime,
    @bit datetime,
    @subeId int,
    @urunId int
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #hareket (Tarih datetime, SubeId int, UrunId int, Tip int, EvrakTipi int, Miktar decimal(18,3),
                           Fiyat decimal(18,3), Aciklama nvarchar(max), Satis bit, Recete bit)
    EXEC [dbo].[sp_StokHareketDoldur] @bas, @bit, @subeId
    SELECT h.Tarih, h.SubeId, h.UrunId, u.UrunAdi, b.Birim, h.Tip, h.EvrakTipi, h.Miktar, h.Fiyat, h.Aciklama
    FROM #hareket h
    INNER JOIN [dbo].[frUrun] u ON u.Id = h.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE h.Recete = 1 AND h.UrunId = @urunId
    ORDER BY h.Tarih
END
GO

-- VT.ListStokHareket: each product's entries and exits in the period (ingredients used among the
-- exits), in one branch; umTip 0 takes every product, else those of that Tipi.
CREATE PROCEDURE [dbo].[sp_ListStokHareket]
    @bas datetime,
    @bit datetime,
    @umTip int,
    @subeId int
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #hareket (Tarih datetime, SubeId int, UrunId int, Tip int, EvrakTipi int, Miktar decimal(18,3),
                           Fiyat decimal(18,3), Aciklama nvarchar(max), Satis bit, Recete bit)
    EXEC [dbo].[sp_StokHareketDoldur] @bas, @bit, @subeId
    SELECT u.Id AS UrunId, u.UrunAdi, b.Birim,
           SUM(CASE WHEN h.Tip = 1 THEN h.Miktar ELSE 0 END) AS Giris,
           SUM(CASE WHEN h.Tip = 1 THEN 0 ELSE h.Miktar END) AS Cikis
    FROM #hareket h
    INNER JOIN [dbo].[frUrun] u ON u.Id = h.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE @umTip = 0 OR u.Tipi = @umTip
    GROUP BY u.Id, u.UrunAdi, b.Birim
    ORDER BY u.UrunAdi
END
GO

-- VT.ListStokSay (and VT.StokKac through it), for the count of day @trh (its start): each
-- product's stock at the end of that day from the last count before it (EskiMiktar) and that
-- day's count (SayimMiktari, 0 when none), with the levels and prices the caller values them at;
-- urunId takes that product alone, 0 every product of Tipi umTip (all with umTip 0).
-- The caller filters by minSeviye itself.
CREATE PROCEDURE [dbo].[sp_ListStokSay]
    @trh datetime,
    @umTip int,
    @subeId int,
    @urunId int,
    @minSeviye int = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @gun datetime, @son datetime
    SET @gun = CAST(CAST(@trh AS date) AS datetime)
    SET @son = DATEADD(day, 1, @gun)
    CREATE TABLE #hareket (Tarih datetime, SubeId int, UrunId int, Tip int, EvrakTipi int, Miktar decimal(18,3),
                           Fiyat decimal(18,3), Aciklama nvarchar(max), Satis bit, Recete bit)
    EXEC [dbo].[sp_StokHareketDoldur] '19000101', @son, @subeId
    SELECT u.Id AS UrunId, u.UrunAdi, b.Birim,
           ISNULL((SELECT TOP 1 s.YeniMiktar FROM [dbo].[frSayim] s WHERE s.UrunId = u.Id AND s.SubeId = @subeId AND s.Tarih < @gun ORDER BY s.Tarih DESC, s.Id DESC), 0)
           + ISNULL((SELECT SUM(CASE WHEN h.Tip = 1 THEN h.Miktar ELSE -h.Miktar END) FROM #hareket h
                     WHERE h.UrunId = u.Id AND h.Tarih < @son
                       AND h.Tarih > ISNULL((SELECT MAX(s.Tarih) FROM [dbo].[frSayim] s WHERE s.UrunId = u.Id AND s.SubeId = @subeId AND s.Tarih < @gun), '19000101')), 0) AS EskiMiktar,
           ISNULL((SELECT TOP 1 s.YeniMiktar FROM [dbo].[frSayim] s WHERE s.UrunId = u.Id AND s.SubeId = @subeId AND s.Tarih >= @gun AND s.Tarih < @son ORDER BY s.Tarih DESC, s.Id DESC), 0) AS SayimMiktari,
           ISNULL(u.MinSeviye, 0) AS MinSeviye, ISNULL(u.MaxSeviye, 0) AS MaxSeviye,
           ISNULL(u.OzelFiyat1, 0) AS OzelFiyat1, ISNULL(u.TezgahFiyat, 0) AS TezgahFiyat
    FROM [dbo].[frUrun] u
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE (@urunId > 0 AND u.Id = @urunId) OR (@urunId = 0 AND (@umTip = 0 OR u.Tipi = @umTip))
    ORDER BY u.UrunAdi
END
GO

-- VT.DevirDataBosalt: the yearly carry-over. Each branch's stock of every product that has some
-- is written as a count dated now (EskiMiktar and YeniMiktar both that stock), from which the new
-- year's stock runs on. Returns how many counts were written.
CREATE PROCEDURE [dbo].[sp_DevirDataBosalt]
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @simdi datetime, @subeId int, @adet int
    SET @simdi = GETDATE()
    SET @adet = 0
    CREATE TABLE #stok (UrunId int, UrunAdi nvarchar(max), Birim nvarchar(50), EskiMiktar decimal(18,3), SayimMiktari decimal(18,3),
                        MinSeviye decimal(18,3), MaxSeviye decimal(18,3), OzelFiyat1 decimal(18,3), TezgahFiyat decimal(18,3))
    DECLARE subeler CURSOR LOCAL FOR SELECT Id FROM [dbo].[frCari] WHERE Tip = 7
    OPEN subeler
    FETCH NEXT FROM subeler INTO @subeId
    WHILE @@FETCH_STATUS = 0
    BEGIN
        DELETE FROM #stok
        INSERT INTO #stok EXEC [dbo].[sp_ListStokSay] @simdi, 0, @subeId, 0, 0
        INSERT INTO [dbo].[frSayim] (Tarih, UrunId, EskiMiktar, YeniMiktar, SubeId, Gon)
        SELECT @simdi, UrunId, EskiMiktar, EskiMiktar, @subeId, 0 FROM #stok WHERE EskiMiktar <> 0
        SET @adet = @adet + @@ROWCOUNT
        FETCH NEXT FROM subeler INTO @subeId
    END
    CLOSE subeler
    DEALLOCATE subeler
    SELECT @adet
END
GO

-- VT.SonAlisBul: the product's purchases (invoice lines of Tip 1, not returns) in the branch,
-- oldest first, so that the caller's last row is the latest purchase.
CREATE PROCEDURE [dbo].[sp_SonAlisBulForFatura]
    @UrunId int,
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT fd.*, f.KdvDahil
    FROM [dbo].[frFaturaDetay] fd
    INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
    WHERE f.Tip = 1 AND ISNULL(f.Iade, 0) = 0 AND f.SubeId = @SubeId AND fd.UrunId = @UrunId
    ORDER BY f.Tarih, fd.Id
END
GO

-- VT.ListReceteDetay: what one unit of recipe line's product costs: the last price its ingredient
-- was bought at in the branch up to @trh, times the ingredient's share of the product
-- (KullanilanMiktar / OrjMiktar); 0 when it was never bought.
CREATE FUNCTION [dbo].[getMaliyet] (@orjUrunId int, @subeId int, @kullanilanUrunId int, @trh datetime)
RETURNS decimal(18,3)
AS
BEGIN
    DECLARE @fiyat decimal(18,3), @pay decimal(18,6)
    SET @fiyat = ISNULL((SELECT TOP 1 fd.Fiyat FROM [dbo].[frFaturaDetay] fd
                         INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                         WHERE f.Tip = 1 AND ISNULL(f.Iade, 0) = 0 AND f.SubeId = @subeId AND fd.UrunId = @kullanilanUrunId AND f.Tarih <= @trh
                         ORDER BY f.Tarih DESC, fd.Id DESC), 0)
    SET @pay = ISNULL((SELECT SUM(KullanilanMiktar / OrjMiktar) FROM [dbo].[frReceteDetay]
                       WHERE OrjUrunId = @orjUrunId AND KullanilanUrunId = @kullanilanUrunId AND OrjMiktar <> 0), 0)
    RETURN @fiyat * @pay
END
GO

-- VT.ListReceteDetay: the recipe lines of product @Id, each with the last price its ingredient was
-- bought at in the branch up to @Trh (SonAlis, 0 when never bought). FizBarkodId is taken as the
-- caller sends it.
CREATE PROCEDURE [dbo].[sp_ListReceteDetay]
    @Id int,
    @SubeId int,
    @FizBarkodId int = 0,
    @Trh datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT rd.*, u.UrunAdi,
           ISNULL((SELECT TOP 1 fd.Fiyat FROM [dbo].[frFaturaDetay] fd
                   INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                   WHERE f.Tip = 1 AND ISNULL(f.Iade, 0) = 0 AND f.SubeId = @SubeId AND fd.UrunId = rd.KullanilanUrunId AND f.Tarih <= @Trh
                   ORDER BY f.Tarih DESC, fd.Id DESC), 0) AS SonAlis
    FROM [dbo].[frReceteDetay] rd
    LEFT JOIN [dbo].[frUrun] u ON u.Id = rd.KullanilanUrunId
    WHERE rd.OrjUrunId = @Id
    ORDER BY rd.Id
END
GO

-- VT.ListFiyatRaporu: each product's purchase price on its card (AlisFiyati, which a purchase
-- invoice sets), the last price it was bought at in the branch (SonAlis) and its cost (Maliyet):
-- the last purchase, else what its recipe's ingredients cost (dbo.getMaliyet). apTip 1 takes the
-- active products, 2 the passive ones, else all; tekUrunId takes that product alone, 0 every
-- product of Tipi umTip (all with umTip 0).
CREATE PROCEDURE [dbo].[sp_ListMaliyet]
    @apTip int,
    @umTip int,
    @subeId int,
    @tekUrunId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @simdi datetime
    SET @simdi = GETDATE()
    SELECT T.*, CASE WHEN T.SonAlis > 0 THEN T.SonAlis
                     ELSE ISNULL((SELECT SUM([dbo].[getMaliyet](T.Id, @subeId, rd.KullanilanUrunId, @simdi)) FROM [dbo].[frReceteDetay] rd WHERE rd.OrjUrunId = T.Id), 0) END AS Maliyet
    FROM (
        SELECT u.Id, u.UrunAdi, b.Birim, ISNULL(u.OzelFiyat1, 0) AS AlisFiyati, ISNULL(u.TezgahFiyat, 0) AS TezgahFiyat,
               ISNULL((SELECT TOP 1 fd.Fiyat FROM [dbo].[frFaturaDetay] fd
                       INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                       WHERE f.Tip = 1 AND ISNULL(f.Iade, 0) = 0 AND f.SubeId = @subeId AND fd.UrunId = u.Id
                       ORDER BY f.Tarih DESC, fd.Id DESC), 0) AS SonAlis
        FROM [dbo].[frUrun] u
        LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
        WHERE ((@tekUrunId > 0 AND u.Id = @tekUrunId) OR (@tekUrunId = 0 AND (@umTip = 0 OR u.Tipi = @umTip)))
          AND (@apTip NOT IN (1, 2) OR (@apTip = 1 AND u.Aktif = 1) OR (@apTip = 2 AND ISNULL(u.Aktif, 0) = 0))
    ) T
    ORDER BY T.UrunAdi
END
GO

-- VT.ListUretim (for the day and the day before): the day's counter sheet of the produced products
-- (Uretim) in the branch: produced, bought, returned to the supplier, sold on invoice (not those
-- made from shipments) and at the till, shipped by and returned to the sales staff (frSevkiyat),
-- and the waste, staff use and leftover of frUretim.
CREATE PROCEDURE [dbo].[sp_ListUretim]
    @trh datetime,
    @subeId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @gun datetime, @son datetime
    SET @gun = CAST(CAST(@trh AS date) AS datetime)
    SET @son = DATEADD(day, 1, @gun)
    SELECT u.Id AS UrunId, u.UrunAdi, b.Birim, ISNULL(u.TezgahFiyat, 0) AS TezgahFiyat,
           ISNULL((SELECT SUM(r.Miktar) FROM [dbo].[frUretim] r WHERE r.UrunId = u.Id AND r.SubeId = @subeId AND r.Tarih >= @gun AND r.Tarih < @son), 0) AS Uretim,
           ISNULL((SELECT SUM(fd.Miktar) FROM [dbo].[frFaturaDetay] fd INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                   WHERE fd.UrunId = u.Id AND f.SubeId = @subeId AND f.Tip = 1 AND ISNULL(f.Iade, 0) = 0 AND f.Tarih >= @gun AND f.Tarih < @son), 0) AS SatinAlma,
           ISNULL((SELECT SUM(fd.Miktar) FROM [dbo].[frFaturaDetay] fd INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                   WHERE fd.UrunId = u.Id AND f.SubeId = @subeId AND f.Tip = 1 AND f.Iade = 1 AND f.Tarih >= @gun AND f.Tarih < @son), 0) AS SatinAlmaIade,
           ISNULL((SELECT SUM(fd.Miktar) FROM [dbo].[frFaturaDetay] fd INNER JOIN [dbo].[frFatura] f ON f.Id = fd.FaturaId
                   WHERE fd.UrunId = u.Id AND f.SubeId = @subeId AND f.Tip = 2 AND ISNULL(f.Iade, 0) = 0 AND ISNULL(f.Sevk, 0) = 0 AND f.Tarih >= @gun AND f.Tarih < @son), 0) AS FaturaSatis,
           ISNULL((SELECT SUM(fs.Miktar) FROM [dbo].[frFis] fs
                   WHERE fs.UrunId = u.Id AND fs.SubeId = @subeId AND ISNULL(fs.Iptal, 0) = 0 AND fs.Tarih >= @gun AND fs.Tarih < @son), 0) AS PosSatis,
           ISNULL((SELECT SUM(s.Miktar) FROM [dbo].[frSevkiyat] s WHERE s.UrunId = u.Id AND s.SubeId = @subeId AND s.Tarih >= @gun AND s.Tarih < @son), 0) AS Plasiyer,
           ISNULL((SELECT SUM(s.Iade) FROM [dbo].[frSevkiyat] s WHERE s.UrunId = u.Id AND s.SubeId = @subeId AND s.Tarih >= @gun AND s.Tarih < @son), 0) AS PlasiyerIade,
           ISNULL((SELECT SUM(r.Fire) FROM [dbo].[frUretim] r WHERE r.UrunId = u.Id AND r.SubeId = @subeId AND r.Tarih >= @gun AND r.Tarih < @son), 0) AS Fire,
           ISNULL((SELECT SUM(r.Personel) FROM [dbo].[frUretim] r WHERE r.UrunId = u.Id AND r.SubeId = @subeId AND r.Tarih >= @gun AND r.Tarih < @son), 0) AS Personel,
           ISNULL((SELECT SUM(r.Kalan) FROM [dbo].[frUretim] r WHERE r.UrunId = u.Id AND r.SubeId = @subeId AND r.Tarih >= @gun AND r.Tarih < @son), 0) AS Kalan
    FROM [dbo].[frUrun] u
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    WHERE u.Uretim = 1
    ORDER BY u.UrunAdi
END
GO

-- VT.BarkodCekTepsi (and VT.FisDetayBilgi through it): the tray with this barcode, with its
-- product's name, its unit and the barcode of the crate it is packed in (Koli, '' when none).
CREATE PROCEDURE [dbo].[sp_BarkodCekTepsi]
    @Barkod nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT TOP 1 t.*, u.UrunAdi, b.Birim, ISNULL(k.Barkod, N'') AS Koli
    FROM [dbo].[frTepsi] t
    LEFT JOIN [dbo].[frUrun] u ON u.Id = t.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = t.BirimId
    LEFT JOIN [dbo].[frKoliDetay] kd ON kd.TepsiId = t.Id
    LEFT JOIN [dbo].[frKoli] k ON k.Id = kd.KoliId
    WHERE t.Barkod = @Barkod
    ORDER BY t.Id DESC
END
GO

-- VT.ListKoli: the trays packed in the branch's crates made from @bas to @bit, crate by crate,
-- each with its crate's barcode (Koli), product name and unit.
CREATE PROCEDURE [dbo].[sp_ListKoli]
    @bas datetime,
    @bit datetime,
    @subeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.*, u.UrunAdi, b.Birim, k.Barkod AS Koli
    FROM [dbo].[frKoli] k
    INNER JOIN [dbo].[frKoliDetay] kd ON kd.KoliId = k.Id
    INNER JOIN [dbo].[frTepsi] t ON t.Id = kd.TepsiId
    LEFT JOIN [dbo].[frUrun] u ON u.Id = t.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = t.BirimId
    WHERE k.SubeId = @subeId AND k.Tarih BETWEEN @bas AND @bit
    ORDER BY k.Id, t.Id
END
GO

-- VT.ListKoliDetay: the trays packed in the crate with this barcode.
CREATE PROCEDURE [dbo].[sp_ListKoliDetay]
    @koliBarkod nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.*, u.UrunAdi, b.Birim, k.Barkod AS Koli
    FROM [dbo].[frKoli] k
    INNER JOIN [dbo].[frKoliDetay] kd ON kd.KoliId = k.Id
    INNER JOIN [dbo].[frTepsi] t ON t.Id = kd.TepsiId
    LEFT JOIN [dbo].[frUrun] u ON u.Id = t.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = t.BirimId
    WHERE k.Barkod = @koliBarkod
    ORDER BY t.Id
END
GO

-- VT.KoliIcerikSatildiMiList: the branch's crate with this barcode when a tray packed in it has
-- been sold: tied to a receipt line (FisId), rung up by its barcode (a till line's note, as
-- VT.ListEslesmeyenler matches them) or on an invoice line (TepsiBarkod). Empty when none was.
CREATE PROCEDURE [dbo].[sp_KoliIcerikSatildiMiList]
    @subeId int,
    @koliBarkod nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT k.* FROM [dbo].[frKoli] k
    WHERE k.Barkod = @koliBarkod AND k.SubeId = @subeId AND EXISTS (
        SELECT 1 FROM [dbo].[frKoliDetay] kd
        INNER JOIN [dbo].[frTepsi] t ON t.Id = kd.TepsiId
        WHERE kd.KoliId = k.Id AND (ISNULL(t.FisId, 0) > 0
            OR EXISTS (SELECT 1 FROM [dbo].[frFis] f WHERE f.Aciklama = t.Barkod AND f.SubeId = @subeId AND ISNULL(f.Iptal, 0) = 0)
            OR EXISTS (SELECT 1 FROM [dbo].[frFaturaDetay] fd WHERE fd.TepsiBarkod = t.Barkod)))
END
GO

-- VT.RprSeriNoTakip: the serial numbers that came in with the product-tracking notices
-- (frBktsGelenBildirimDetay), with their notice and product, whose date falls from @bas to @bit:
-- tarihTipi 1 the production date, 2 the expiry date, else the notice's date.
CREATE PROCEDURE [dbo].[sp_SeriNoTakip]
    @bas datetime,
    @bit datetime,
    @tarihTipi int
AS
BEGIN
    SET NOCOUNT ON
    SELECT g.Tarih, g.DokumanNo, g.GonderenFirma, ISNULL(u.UrunAdi, N'') AS UrunAdi, d.UrunGtin,
           d.SeriNo, d.PartiNo, d.UretimTarihi, d.SKT, d.Durum
    FROM [dbo].[frBktsGelenBildirimDetay] d
    INNER JOIN [dbo].[frBktsGelenBildirim] g ON g.Id = d.GelenBildirimId
    LEFT JOIN [dbo].[frUrun] u ON u.Id = d.UrunId
    WHERE CASE @tarihTipi WHEN 1 THEN d.UretimTarihi WHEN 2 THEN d.SKT ELSE g.Tarih END BETWEEN @bas AND @bit
    ORDER BY g.Tarih, d.Id
END
GO
