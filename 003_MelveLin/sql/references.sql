-- Справочники программы (таблица REFERENCE): КБК, ОКТМО, налоговые органы, органы СФР.
-- Выполняется после courier.sql на новой базе; повторно - из утилиты SQL.
DELETE FROM REFERENCE WHERE REF_CATEGORY IN ('KBK', 'OKTMO', 'AGENCIES', 'UPFR');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210102010011000110', 'НДФЛ с доходов, источником которых является налоговый агент (налог)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210102010012100110', 'НДФЛ с доходов, источником которых является налоговый агент (пени)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210102010013000110', 'НДФЛ с доходов, источником которых является налоговый агент (штрафы)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210301000011000110', 'НДС на товары (работы, услуги), реализуемые на территории РФ (налог)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210301000012000110', 'НДС на товары (работы, услуги), реализуемые на территории РФ (пени)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210101011011000110', 'Налог на прибыль организаций, зачисляемый в федеральный бюджет (налог)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210101012021000110', 'Налог на прибыль организаций, зачисляемый в бюджеты субъектов РФ (налог)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210501011011000110', 'Налог, взимаемый в связи с применением УСН (доходы)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210602010021000110', 'Налог на имущество организаций');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18210606031031000110', 'Земельный налог с организаций (городские округа)');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('KBK', '18201061201010000510', 'Единый налоговый платеж');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '45000000', 'Москва');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '45380000', 'Москва, Пресненский');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '40000000', 'Санкт-Петербург');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '40303000', 'Санкт-Петербург, Адмиралтейский округ');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '46000000', 'Московская область');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '50701000', 'Новосибирск');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('OKTMO', '65701000', 'Екатеринбург');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('AGENCIES', '7701', 'Инспекция ФНС России № 1 по г. Москве');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('AGENCIES', '7703', 'Инспекция ФНС России № 3 по г. Москве');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('AGENCIES', '7838', 'Межрайонная ИФНС России № 15 по Санкт-Петербургу');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('AGENCIES', '5406', 'Инспекция ФНС России по Центральному району г. Новосибирска');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('UPFR', '087001', 'ОСФР по г. Москве и Московской области');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('UPFR', '088001', 'ОСФР по Санкт-Петербургу и Ленинградской области');
INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE) VALUES ('UPFR', '064001', 'ОСФР по Новосибирской области');
