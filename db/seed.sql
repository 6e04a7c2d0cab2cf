-- Sample data with which every job of the applet can be tried by hand.
INSERT INTO property.address (addrkey, street, housenumber, address, allowduplicateservices) VALUES
 (2, 'Main St', '10', '10 Main St', 'N'),
 (3, 'Main St', '12', '12 Main St', 'N'),
 (4, 'Main St', '14', '14 Main St', 'N'),
 (5, 'Oak Ave', '1', '1 Oak Ave', 'N'),
 (6, 'Oak Ave', '3', '3 Oak Ave', 'N'),
 (7, 'Elm St', '5', '5 Elm St', 'Y'),
 (8, 'Elm St', '7', '7 Elm St', 'Y'),
 (9, 'Pine Rd', '2', '2 Pine Rd', 'N');

INSERT INTO metermanagement_water.route (routekey, routeid) VALUES (2, 'R1'), (3, 'R2'), (4, 'R3');
INSERT INTO metermanagement_water.rtaddr (routekey, addrkey) VALUES (2, 2), (2, 3), (3, 4), (3, 7), (3, 8);

-- asset type 4 = meter; positions above 1 mean more than one meter at the address
INSERT INTO assetmanagement.assetlocation (addrkey, assettype, position) VALUES (2, 4, 1), (7, 4, 2), (8, 4, 2);

INSERT INTO billing.servicedistrict (code, description) VALUES ('NORTH', 'North district'), ('SOUTH', 'South district');
INSERT INTO billing.accountclass (code, description) VALUES ('RES', 'Residential'), ('COM', 'Commercial');

-- servicetype: 0 charge, 1 consumption, 2 drainage; servicecategory: 0 address based, 1 account based
INSERT INTO billing.servicedefinition (servicedefinitionkey, service, servicetype, servicecategory) VALUES
 (2, 'UNITS', 0, 0), (3, 'REFUSE', 0, 0), (4, 'WATER', 1, 0), (5, 'SEWER', 2, 0), (6, 'ACCTFEE', 0, 1);

INSERT INTO billing.servicefield (servicefieldkey, title, isvalidatevalue, defaultvalue) VALUES
 (2, 'Units factor', false, 1), (3, 'Pipe size', true, 0.75);
INSERT INTO billing.servicefieldvalue (servicefieldkey, value) VALUES (3, 0.75), (3, 1), (3, 1.5), (3, 2);

-- assettype: 2 quantity (service counter), 3 garbage (container), 4 water meter
INSERT INTO billing.serviceoptions (serviceoptionskey, servicedefinitionkey, districtcode, classcode, assettype, servicefield1key, consumptionpercentage) VALUES
 (2, 2, 'NORTH', 'RES', 2, 2, 0),
 (3, 3, 'NORTH', 'RES', 3, 0, 0),
 (4, 4, 'NORTH', 'RES', 4, 0, 100),
 (5, 5, 'NORTH', 'RES', 0, 3, 0),
 (6, 6, 'NORTH', 'RES', 0, 0, 0),
 (7, 4, 'SOUTH', 'COM', 4, 0, 100);

INSERT INTO billing.quantityfield (quantityfieldkey, serviceoptionskey, title, description) VALUES (2, 2, 'Dwelling units', 'Units at the address');
INSERT INTO billing.quantityitem (quantityitemkey, quantityfieldkey, title, description, minimumquantity, maximumquantity, defaultquantity) VALUES
 (2, 2, 'Apartments', 'Apartments', 1, 5, 1),
 (3, 2, 'Suites', 'Suites', 0, 0, 0);

INSERT INTO billing.garbagefield (garbagefieldkey, serviceoptionskey, title, description, contents, numberofpickups) VALUES (2, 3, 'Refuse carts', 'Weekly', 'Household', 1);
INSERT INTO billing.garbageitem (garbageitemkey, garbagefieldkey, capacity, capacityuom, minimumquantity, maximumquantity, defaultquantity) VALUES
 (2, 2, 64, 'GAL', 1, 3, 1),
 (3, 2, 96, 'GAL', 0, 2, 0);

INSERT INTO billing.addresstemplate (addresstemplatekey, templateid, accountclass, accountgroup, accountsubgroup, area, billingcycle) VALUES
 (2, 'RESBASIC', 'RES', 'G1', 'S1', 'A1', 'C1'),
 (3, 'RESWATER', 'RES', 'G1', 'S2', 'A2', 'C2');
INSERT INTO billing.addresstemplateservice (addresstemplateservicekey, addresstemplatekey, serviceoptionskey, displayorder, servicefield1value) VALUES
 (2, 2, 2, 1, 1), (3, 2, 3, 2, 0), (4, 2, 5, 3, 1), (5, 3, 4, 1, 0), (6, 3, 3, 2, 0);
INSERT INTO billing.addresstemplateqtyfield (addresstemplateqtyfieldkey, addresstemplateservicekey, quantityfieldkey) VALUES (2, 2, 2);
INSERT INTO billing.addresstemplateqtyitem (addresstemplateqtyfieldkey, quantityitemkey, quantityataddress) VALUES (2, 2, 2), (2, 3, 0);
INSERT INTO billing.addresstemplategarbagefield (addresstemplategarbagefieldkey, addresstemplateservicekey, garbagefieldkey, numberofpickups) VALUES (2, 3, 2, 1), (3, 6, 2, 2);
INSERT INTO billing.addresstemplategarbageitem (addresstemplategarbagefieldkey, garbageitemkey, quantityataddress) VALUES (2, 2, 1), (2, 3, 1), (3, 2, 2);

-- 3 Oak Ave already has account fields; 7 Elm St already has a water service
INSERT INTO billing.addressaccountfields (addrkey, accountclass, accountgroup, accountsubgroup, area, billingcycle) VALUES (6, 'RES', 'G1', 'S1', 'A1', 'C1');
INSERT INTO billing.addressservice (addrkey, serviceoptionskey, displayorder) VALUES (8, 4, 1);
