-- The trg_ListCari_* triggers that the code switches off around its own writes (ALTER TABLE ...
-- DISABLE/ENABLE TRIGGER), refreshing the accounts' cached balances (frListCari) itself with
-- VT.CariListYenileTek afterwards. With a trigger on, it does the same for the accounts the changed
-- rows name, the ones the code refreshes after that table's writes: each account and the branch of its
-- row go to sp_ListCariYenileTek with the branch's code (the branch is the account whose Id is the
-- SubeId), as VT.CariListYenileTek passes them.

-- The accounts the calling trigger put into #hesaplar (SubeId, CariId), each refreshed with its
-- branch's code. What sp_ListCariYenileTek returns is kept here, so that the statement that fired
-- the trigger gives its caller no result of the trigger's.
CREATE PROCEDURE [dbo].[sp_ListCariYenileHesaplar]
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @SubeId int, @CariId int, @Kod nvarchar(50)
    DECLARE @sonuc TABLE (Sonuc int)
    DECLARE hesaplar CURSOR LOCAL FOR SELECT DISTINCT SubeId, CariId FROM #hesaplar
    OPEN hesaplar
    FETCH NEXT FROM hesaplar INTO @SubeId, @CariId
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Kod = (SELECT Kod FROM [dbo].[frCari] WHERE Id = @SubeId)
        INSERT INTO @sonuc EXEC [dbo].[sp_ListCariYenileTek] @SubeId, @Kod, @CariId
        FETCH NEXT FROM hesaplar INTO @SubeId, @CariId
    END
    CLOSE hesaplar
    DEALLOCATE hesaplar
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frAcilisBakiye_Insert] ON [dbo].[frAcilisBakiye] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frAcilisBakiye_Update] ON [dbo].[frAcilisBakiye] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
        UNION SELECT SubeId, CariId FROM deleted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frBankaHareket_Insert] ON [dbo].[frBankaHareket] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, KaynakId AS CariId INTO #hesaplar FROM inserted WHERE KaynakId > 0
        UNION SELECT SubeId, HedefId FROM inserted WHERE HedefId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frBankaHareket_Update] ON [dbo].[frBankaHareket] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, KaynakId AS CariId INTO #hesaplar FROM inserted WHERE KaynakId > 0
        UNION SELECT SubeId, HedefId FROM inserted WHERE HedefId > 0
        UNION SELECT SubeId, KaynakId FROM deleted WHERE KaynakId > 0
        UNION SELECT SubeId, HedefId FROM deleted WHERE HedefId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frBankaHareket_Delete] ON [dbo].[frBankaHareket] AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, KaynakId AS CariId INTO #hesaplar FROM deleted WHERE KaynakId > 0
        UNION SELECT SubeId, HedefId FROM deleted WHERE HedefId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frFatura_Insert] ON [dbo].[frFatura] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frFatura_Update] ON [dbo].[frFatura] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
        UNION SELECT SubeId, CariId FROM deleted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frFatura_Delete] ON [dbo].[frFatura] AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM deleted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frFis_Insert] ON [dbo].[frFis] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frFis_Update] ON [dbo].[frFis] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
        UNION SELECT SubeId, CariId FROM deleted WHERE CariId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frKasaHareket_Insert] ON [dbo].[frKasaHareket] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, KaynakId AS CariId INTO #hesaplar FROM inserted WHERE KaynakId > 0
        UNION SELECT SubeId, OdemeTipiId FROM inserted WHERE OdemeTipiId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frKasaHareket_Update] ON [dbo].[frKasaHareket] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, KaynakId AS CariId INTO #hesaplar FROM inserted WHERE KaynakId > 0
        UNION SELECT SubeId, OdemeTipiId FROM inserted WHERE OdemeTipiId > 0
        UNION SELECT SubeId, KaynakId FROM deleted WHERE KaynakId > 0
        UNION SELECT SubeId, OdemeTipiId FROM deleted WHERE OdemeTipiId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO

CREATE TRIGGER [dbo].[trg_ListCari_frOdeme_Update] ON [dbo].[frOdeme] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON
    SELECT SubeId, CariId INTO #hesaplar FROM inserted WHERE CariId > 0
        UNION SELECT SubeId, OdemeTipiId FROM inserted WHERE OdemeTipiId > 0
        UNION SELECT SubeId, CariId FROM deleted WHERE CariId > 0
        UNION SELECT SubeId, OdemeTipiId FROM deleted WHERE OdemeTipiId > 0
    EXEC [dbo].[sp_ListCariYenileHesaplar]
END
GO
