-- Rows that the code reads and expects to find but never creates itself.

-- The main branch. The web app takes as its branch the one with MasterSube = 1 among the active
-- accounts of Tip 7 (VT.ListSube), and the code never sets MasterSube; branch 1 is also written in
-- as the main branch (the tray queries of VT.DuzeltEslesmeyenler, VT.yap).
SET IDENTITY_INSERT [dbo].[frCari] ON
GO
INSERT INTO [dbo].[frCari] ([Id], [Tip], [Ad], [Aktif], [MasterSube]) VALUES (1, 7, N'Merkez', 1, 1)
GO
SET IDENTITY_INSERT [dbo].[frCari] OFF
GO

-- Settings that the web app reads with VT.ParamCek; VT.ParamYaz only updates an existing row. The
-- values are the ones a missing row stands for.
INSERT INTO [dbo].[frAyar] ([AyarAdi], [Cevap]) VALUES (N'MutfakFisindeSalonGorunmesin', N'0')
GO
INSERT INTO [dbo].[frAyar] ([AyarAdi], [Cevap]) VALUES (N'AdisyondaMasaKilitle', N'0')
GO
INSERT INTO [dbo].[frAyar] ([AyarAdi], [Cevap]) VALUES (N'TekGarson', N'0')
GO
INSERT INTO [dbo].[frAyar] ([AyarAdi], [Cevap]) VALUES (N'KuverYuzde', N'0')
GO

-- The van's accounts: VT.ListUrunForAracSatis counts the van's stock as what the slips of the account
-- named 'ARAÇ YÜKLEME' loaded less what those of 'ARAÇ SATIŞ' sold, and reads only their names.
INSERT INTO [dbo].[frCari] ([Ad]) VALUES (N'ARAÇ YÜKLEME')
GO
INSERT INTO [dbo].[frCari] ([Ad]) VALUES (N'ARAÇ SATIŞ')
GO
